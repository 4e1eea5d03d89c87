#!/usr/bin/env bash
# Starts PostgreSQL if it is down, creates the role "timetrack" (password "timetrack") and the
# database named by the first argument (default "timetrack"), and loads schema.sql into it when
# the database is new. With --fresh as the second argument the database is dropped first.
set -euo pipefail
name=${1:-timetrack}
here=$(cd "$(dirname "$0")" && pwd)
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
psql_su() { su postgres -c "psql -v ON_ERROR_STOP=1 -qAt $*"; }
psql_su "-c \"SELECT 1 FROM pg_roles WHERE rolname = 'timetrack'\"" | grep -q 1 \
  || psql_su "-c \"CREATE ROLE timetrack LOGIN PASSWORD 'timetrack'\""
[ "${2:-}" = --fresh ] && psql_su "-c \"DROP DATABASE IF EXISTS $name WITH (FORCE)\""
if ! psql_su "-c \"SELECT 1 FROM pg_database WHERE datname = '$name'\"" | grep -q 1; then
  psql_su "-c \"CREATE DATABASE $name OWNER timetrack\""
  PGPASSWORD=timetrack psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U timetrack -d "$name" -f "$here/schema.sql"
fi
