# Sourced by start.sh and test.sh: starts the stand-ins in stubs/ with their data in $1, puts the
# program stand-ins on PATH, and stops the servers by their process ids when the shell exits.
top=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
data=$(realpath -m "$1")
mkdir -p "$data/sql"
export PATH="$top/stubs:$PATH" MONO_IOMAP=all
bash "$top/stubs/domain.sh" "$top/src/VNCAdmin2/settings.xml"
dotnet "$top/stubs/sqlserver/bin/Release/net10.0/sqlserver.dll" 1433 "$data/sql" &
sqlpid=$!
trap 'kill $sqlpid $(cat "$data"/*/*.pid 2>/dev/null) 2>/dev/null' EXIT
bash "$top/stubs/ldap/ldap.sh" "$data/ldap" || exit 1
eval "$(bash "$top/stubs/kerberos/kerberos.sh" "$data/kerberos")" || exit 1
until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 0.2; done
