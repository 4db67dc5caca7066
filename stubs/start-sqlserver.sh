#!/usr/bin/env bash
# Stand-in for SQL Server, used by ToolLib's tests and example only: builds stubs/SqlServer, starts it
# in the background on the port of the default connection string in src/DbConnectAll.xml, waits until
# that port answers, runs the command it is given (with MONO_IOMAP=all), stops the stand-in and exits
# with the command's status.
#   usage: stubs/start-sqlserver.sh COMMAND [ARGS...]
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
port=$(grep -o 'Data Source=[^;"]*' "$root/src/DbConnectAll.xml" | head -n 1 | sed 's/.*,//')
dotnet build "$root/stubs/SqlServer/SqlServer.csproj" -nologo -v q -o "$root/stubs/SqlServer/bin/out" >/dev/null || exit 1
dotnet "$root/stubs/SqlServer/bin/out/SqlServer.dll" "$port" &
pid=$!
for i in $(seq 1 100); do
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.2
done
export MONO_IOMAP=all
"$@"
status=$?
kill "$pid" 2>/dev/null
wait "$pid" 2>/dev/null
exit $status
