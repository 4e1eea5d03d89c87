#!/usr/bin/env bash
# Builds the service, makes sure its database exists and runs it in the foreground under Mono's
# service host from run/ (its log goes to run/logs; SIGTERM or Ctrl-C stops it).
# For an hour-bound job: FAKETIME='2026-12-14 03:30:00' scripts/start-service.sh
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build timetrack/timetrack.csproj -nologo -v q
bash db/setup.sh timetrack
mkdir -p run && cd run
export MONO_IOMAP=all
exec ${FAKETIME:+faketime "$FAKETIME"} mono-service --no-daemon -l:timetrack.lock ../timetrack/bin/Debug/net48/timetrack.exe
