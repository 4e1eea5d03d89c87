#!/usr/bin/env bash
# Runs the stand-in HTTP servers (SMS provider, uMan, ...) on 127.0.0.1:8085 in the foreground,
# building them first (incrementally). Arguments go to the server: [port] [--uman-employees=file.json] ...
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/Server/Server.csproj -nologo -v q >/dev/null
exec mono stubs/Server/bin/Debug/net48/StubServer.exe "$@"
