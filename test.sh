#!/usr/bin/env bash
# Builds Track-IT Web edition and its tests, gives the tests fresh company databases, starts what they
# need (start.sh), runs every test with xunit's console runner under Mono, stops what it started.
# Exits non-zero on any failure.
set -eu
top=$(cd "$(dirname "$0")" && pwd)
cd "$top"

dotnet build -c Release -v q -nologo tests/TrackITTests.csproj
dotnet build -c Release -v q -nologo TrackITWeb/TrackITWeb.csproj
dotnet build -c Release -v q -nologo stubs/SqlServer/SqlServer.csproj

started=0
curl -sf -o /dev/null http://127.0.0.1:8080/login.aspx || started=1
trap '[ $started = 1 ] && ./start.sh stop' EXIT
TRACKIT_FRESH=1 ./start.sh

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
set +e
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/TrackITTests.dll -noshadow | tee .run/tests.log
rc=${PIPESTATUS[0]}
set -e
total=$(sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\).*/\1 \2 \3/p' .run/tests.log | tail -n 1)
set -- ${total:-0 0 0}
echo "$(($1 - $2 - $3)) passed, $(($2 + $3)) failed"
[ "$1" -gt 0 ] || rc=1
exit $rc
