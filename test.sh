#!/usr/bin/env bash
# Compila y corre las pruebas: recarga el SQL, arranca el sitio, corre dotnet test sobre tests/,
# detiene lo que arranco y sale con el resultado de las pruebas.
set -uo pipefail
cd "$(dirname "$0")"
RUN=/tmp/sistemactrldoctos
pg_lsclusters -h | head -n 1 | grep -q online && pg_arriba=1 || pg_arriba=0

FRESH=1 ./start.sh || exit 1
dotnet test tests -nologo
rc=$?

kill "$(cat "$RUN/mono.pid")" 2>/dev/null
nginx -p "$PWD/" -c conf/nginx.conf -s stop 2>/dev/null
if [ "$pg_arriba" = 0 ]; then
    read -r PGVER PGCLUSTER _ < <(pg_lsclusters -h | head -n 1)
    pg_ctlcluster "$PGVER" "$PGCLUSTER" stop
fi
exit $rc
