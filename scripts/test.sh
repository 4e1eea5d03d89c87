#!/usr/bin/env bash
# Builds everything and runs every test: recreates the test databases, then `dotnet test` on the
# solution (net48 test projects run under mono).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
for name in timetrack_test_service timetrack_test_portal; do
  bash db/setup.sh "$name" --fresh
done
dotnet test Program.sln
