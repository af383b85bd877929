// Stand-in for the EntityFramework6.Npgsql package (the Entity Framework 6 provider for PostgreSQL),
// which is not served here. Written from what EF6 calls: it turns EF's command trees into PostgreSQL SQL
// and hands all database work to Npgsql. No migrations, no database creation.
namespace Npgsql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Linq;
    using System.Xml;

    public sealed class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        /// <summary>
        /// Gives a fixed token without opening or reading the connection; the package opens the
        /// connection and returns the server version as the token.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "PostgreSQL";
        }

        /// <summary>
        /// The token is ignored, so every manifest is alike; the package builds its manifest from
        /// the token it receives.
        /// </summary>
        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = new NpgsqlSqlGenerator(command, (NpgsqlProviderManifest)providerManifest).Generate(commandTree);
            foreach (var p in commandTree.Parameters)
                command.Parameters.Add(new NpgsqlParameter { ParameterName = p.Key, DbType = NpgsqlSqlGenerator.DbTypeOf(p.Value) });
            return CreateCommandDefinition(command);
        }
    }

    sealed class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        internal NpgsqlProviderManifest()
            : base(XmlReader.Create(typeof(NpgsqlProviderManifest).Assembly.GetManifestResourceStream("NpgsqlProviderManifest.xml")))
        {
        }

        /// <summary>
        /// Every request throws NotSupportedException here; the package answers the store schema
        /// definition and mapping requests with XML readers of its own.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException(informationType);
        }

        /// <summary>
        /// A default type usage built from the store type's name alone drops facets such as length,
        /// precision and scale, and an unknown name throws; the package carries those facets over
        /// to the EDM type.
        /// </summary>
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToEdmPrimitiveType[storeType.EdmType.Name]);
        }

        /// <summary>
        /// This also drops facets, and it takes the first store type of the same primitive kind, so
        /// a string always gets one store type whatever its length; the package picks the store
        /// type from the EDM type and its facets.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[StoreName(edmType)]);
        }

        // the store type of a primitive type, EDM or store, by its kind
        internal string StoreName(TypeUsage type)
        {
            var kind = ((PrimitiveType)type.EdmType).PrimitiveTypeKind;
            return GetStoreTypes().First(t => t.PrimitiveTypeKind == kind).Name;
        }
    }

    // Each relational expression becomes a SELECT of its own; a row nested in a row (joins, applies)
    // becomes flat columns named by the path of property names, so a property chain on a variable
    // always names one column of the FROM item that the variable stands for.
    sealed class NpgsqlSqlGenerator
    {
        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, "=" }, { DbExpressionKind.NotEquals, "<>" },
            { DbExpressionKind.LessThan, "<" }, { DbExpressionKind.LessThanOrEquals, "<=" },
            { DbExpressionKind.GreaterThan, ">" }, { DbExpressionKind.GreaterThanOrEquals, ">=" },
            { DbExpressionKind.And, "AND" }, { DbExpressionKind.Or, "OR" },
            { DbExpressionKind.Plus, "+" }, { DbExpressionKind.Minus, "-" }, { DbExpressionKind.Multiply, "*" },
            { DbExpressionKind.Divide, "/" }, { DbExpressionKind.Modulo, "%" },
        };

        readonly NpgsqlCommand command;
        readonly NpgsqlProviderManifest manifest;
        readonly Dictionary<string, string> aliases = new Dictionary<string, string>();

        internal NpgsqlSqlGenerator(NpgsqlCommand command, NpgsqlProviderManifest manifest)
        {
            this.command = command;
            this.manifest = manifest;
        }

        internal static DbType DbTypeOf(TypeUsage type)
        {
            return (DbType)Enum.Parse(typeof(DbType), ((PrimitiveType)type.EdmType).PrimitiveTypeKind.ToString());
        }

        internal string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
                return Select(query.Query);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + Target(insert.Target) + " (" + string.Join(", ", sets.Select(s => Q(((DbPropertyExpression)s.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", sets.Select(s => Sql(s.Value))) + ")" + Returning(insert.Returning);
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
                return "UPDATE " + Target(update.Target) + " SET "
                    + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Q(((DbPropertyExpression)s.Property).Property.Name) + " = " + Sql(s.Value)))
                    + " WHERE " + Sql(update.Predicate) + Returning(update.Returning);
            var delete = (DbDeleteCommandTree)tree;
            return "DELETE FROM " + Target(delete.Target) + " WHERE " + Sql(delete.Predicate);
        }

        string Target(DbExpressionBinding target)
        {
            return Table(((DbScanExpression)target.Expression).Target) + " AS " + Q(target.VariableName);
        }

        string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + Columns(Expand(returning, ""));
        }

        string Select(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(((DbScanExpression)e).Target);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns(Expand(project.Projection, "")) + " FROM " + From(project.Input);
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    return "SELECT * FROM " + From(sort.Input) + " ORDER BY "
                        + string.Join(", ", sort.SortOrder.Select(s => Sql(s.Expression) + (s.Ascending ? " ASC" : " DESC")));
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    return "SELECT * FROM (" + Select(limit.Argument) + ") AS " + Q("Limit") + " LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.Distinct:
                    return "SELECT DISTINCT * FROM (" + Select(((DbDistinctExpression)e).Argument) + ") AS " + Q("Distinct");
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                case DbExpressionKind.FullOuterJoin:
                    var join = (DbJoinExpression)e;
                    var kind = e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : e.ExpressionKind == DbExpressionKind.LeftOuterJoin ? " LEFT OUTER JOIN " : " FULL OUTER JOIN ";
                    return "SELECT " + Nested(join.Left, join.Right) + " FROM " + From(join.Left) + kind + From(join.Right) + " ON " + Sql(join.JoinCondition);
                case DbExpressionKind.CrossJoin:
                    var cross = (DbCrossJoinExpression)e;
                    return "SELECT " + Nested(cross.Inputs.ToArray()) + " FROM " + string.Join(" CROSS JOIN ", cross.Inputs.Select(i => From(i)));
                case DbExpressionKind.NewInstance:
                    return string.Join(" UNION ALL ", ((DbNewInstanceExpression)e).Arguments.Select(a => "SELECT " + Columns(Expand(a, ""))));
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    var apply = (DbApplyExpression)e;
                    var outer = e.ExpressionKind == DbExpressionKind.OuterApply;
                    return "SELECT " + Nested(apply.Input, apply.Apply) + " FROM " + From(apply.Input) + (outer ? " LEFT JOIN LATERAL (" : " CROSS JOIN LATERAL (")
                        + Select(apply.Apply.Expression) + ") AS " + Q(apply.Apply.VariableName) + (outer ? " ON TRUE" : "");
            }
            // Any other kind, such as Skip, UnionAll, Intersect or Except, throws
            // NotSupportedException here, where the package writes SQL for each of them.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string GroupBy(DbGroupByExpression group)
        {
            aliases[group.Input.GroupVariableName] = group.Input.VariableName;
            var names = ((RowType)Element(group).EdmType).Properties;
            var columns = group.Keys.Select(k => Sql(k))
                .Concat(group.Aggregates.Select(a => "CAST(" + Aggregate((DbFunctionAggregate)a) + " AS " + manifest.StoreName(a.ResultType) + ")"))
                .Select((c, i) => c + " AS " + Q(names[i].Name));
            return "SELECT " + string.Join(", ", columns) + " FROM " + From(group.Input.Expression, group.Input.VariableName)
                + (group.Keys.Count == 0 ? "" : " GROUP BY " + string.Join(", ", group.Keys.Select((k, i) => (i + 1).ToString())));
        }

        string Aggregate(DbFunctionAggregate aggregate)
        {
            var name = aggregate.Function.Name == "BigCount" ? "COUNT" : aggregate.Function.Name.ToUpperInvariant();
            return name + "(" + (aggregate.Distinct ? "DISTINCT " : "") + Sql(aggregate.Arguments[0]) + ")";
        }

        string From(DbExpressionBinding binding)
        {
            return From(binding.Expression, binding.VariableName);
        }

        string From(DbExpression e, string name)
        {
            var scan = e as DbScanExpression;
            return (scan != null ? Table(scan.Target) : "(" + Select(e) + ")") + " AS " + Q(name);
        }

        // the columns of joined inputs, each named by its variable and its own path
        string Nested(params DbExpressionBinding[] inputs)
        {
            return string.Join(", ", inputs.SelectMany(b => Paths(Element(b.Expression), "")
                .Select(p => Q(b.VariableName) + "." + Q(Column(p)) + " AS " + Q(Column(Join(b.VariableName, p))))));
        }

        IEnumerable<KeyValuePair<string, string>> Expand(DbExpression e, string prefix)
        {
            var row = e.ResultType.EdmType as StructuralType;
            if (row == null)
                return new[] { new KeyValuePair<string, string>(prefix, Sql(e)) };
            var members = row.Members.OfType<EdmProperty>().ToList();
            var instance = e as DbNewInstanceExpression;
            if (instance != null)
                return members.SelectMany((m, i) => Expand(instance.Arguments[i], Join(prefix, m.Name)));
            return Paths(e.ResultType, "").Select(p => new KeyValuePair<string, string>(Join(prefix, p), e.ExpressionKind == DbExpressionKind.Null ? "NULL" : Reference(e, p)));
        }

        static string Columns(IEnumerable<KeyValuePair<string, string>> columns)
        {
            return string.Join(", ", columns.Select(c => c.Value + " AS " + Q(Column(c.Key))));
        }

        string Reference(DbExpression e, string path)
        {
            var property = e as DbPropertyExpression;
            if (property != null)
                return Reference(property.Instance, Join(property.Property.Name, path));
            var variable = ((DbVariableReferenceExpression)e).VariableName;
            string alias;
            return Q(aliases.TryGetValue(variable, out alias) ? alias : variable) + "." + Q(Column(path));
        }

        string Sql(DbExpression e)
        {
            string op;
            if (Operators.TryGetValue(e.ExpressionKind, out op))
            {
                var binary = e as DbBinaryExpression;
                var arguments = binary != null ? new[] { binary.Left, binary.Right } : ((DbArithmeticExpression)e).Arguments.ToArray();
                return "(" + string.Join(" " + op + " ", arguments.Select(Sql)) + ")";
            }
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    var name = "__c" + command.Parameters.Count;
                    command.Parameters.Add(new NpgsqlParameter { ParameterName = name, DbType = DbTypeOf(e.ResultType), Value = ((DbConstantExpression)e).Value });
                    return "@" + name;
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + manifest.StoreName(e.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                    return Reference(e, "");
                case DbExpressionKind.UnaryMinus:
                    return "(-" + Sql(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Cast:
                    return "CAST(" + Sql(((DbCastExpression)e).Argument) + " AS " + manifest.StoreName(e.ResultType) + ")";
                case DbExpressionKind.Case:
                    var c = (DbCaseExpression)e;
                    return "CASE" + string.Concat(c.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(c.Then[i]))) + " ELSE " + Sql(c.Else) + " END";
                case DbExpressionKind.Element:
                    return "(" + Select(((DbElementExpression)e).Argument) + ")";
                case DbExpressionKind.IsEmpty:
                    return "NOT EXISTS (" + Select(((DbIsEmptyExpression)e).Argument) + ")";
            }
            // Other kinds, including function calls and Like, throw NotSupportedException here,
            // while the package translates them.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        static TypeUsage Element(DbExpression collection)
        {
            return ((CollectionType)collection.ResultType.EdmType).TypeUsage;
        }

        // the column paths of a row: one per primitive member, nested rows flattened
        static IEnumerable<string> Paths(TypeUsage type, string prefix)
        {
            var row = type.EdmType as StructuralType;
            if (row == null)
                return new[] { prefix };
            return row.Members.OfType<EdmProperty>().SelectMany(m => Paths(m.TypeUsage, Join(prefix, m.Name)));
        }

        static string Join(string prefix, string name)
        {
            return prefix == "" ? name : name == "" ? prefix : prefix + "." + name;
        }

        // PostgreSQL cuts names at 63 bytes: a long path gets a short name of its own
        static string Column(string path)
        {
            return path == "" ? "Value" : path.Length < 60 ? path : "Column" + ((uint)path.GetHashCode()).ToString();
        }

        static string Table(EntitySetBase set)
        {
            return Q(set.Schema ?? "dbo") + "." + Q(set.Table ?? set.Name);
        }

        static string Q(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
