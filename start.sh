#!/usr/bin/env bash
# Arranca el sitio: PostgreSQL (rol, base y esquema si faltan; FRESH=1 recarga el SQL), compila,
# y sirve src/ con fastcgi-mono-server4 detras de nginx en http://127.0.0.1:8080/
set -euo pipefail
cd "$(dirname "$0")"
RUN=/tmp/sistemactrldoctos
mkdir -p "$RUN"

read -r PGVER PGCLUSTER _ < <(pg_lsclusters -h | head -n 1)
pg_ctlcluster "$PGVER" "$PGCLUSTER" start 2>/dev/null || true
until pg_isready -q -h localhost; do sleep 1; done
as_postgres() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtAc \"$1\""; }
[ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'sgc'")" = 1 ] || as_postgres "CREATE ROLE sgc LOGIN PASSWORD 'sgc'"
[ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'control_documentos'")" = 1 ] || { as_postgres "CREATE DATABASE control_documentos OWNER sgc"; FRESH=1; }
if [ "${FRESH:-0}" = 1 ]; then
    PGPASSWORD=sgc psql -h localhost -U sgc -d control_documentos -v ON_ERROR_STOP=1 -q -f src/App_Data/Control_Documentos.sql 2>&1 | grep -v NOTICE || true
fi

dotnet build src/SistemaCtrlDoctos.csproj -nologo -v q -clp:ErrorsOnly

[ -f "$RUN/mono.pid" ] && kill "$(cat "$RUN/mono.pid")" 2>/dev/null || true
[ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
sleep 1
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > "$RUN/mono.log" 2>&1 &
echo $! > "$RUN/mono.pid"
nginx -p "$PWD/" -c conf/nginx.conf
until curl -sf -o /dev/null http://127.0.0.1:8080/Default.aspx; do sleep 1; done
echo "Sitio en http://127.0.0.1:8080/Default.aspx"
