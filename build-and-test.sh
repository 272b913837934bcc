#!/usr/bin/env bash
# Builds the whole solution and runs every test under Mono (the README's one command).
# Needs: dotnet, mono, xvfb-run; MariaDB tests start the project's own server through tools/mariadb.sh.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build RENDANOR.sln -nologo -clp:ErrorsOnly

# The server folder (my.ini) that tools/mariadb.sh uses is where MySqlDbService finds it too.
export RENDANOR_DB_DIR="${RENDANOR_DB_DIR:-/tmp/rendanor-mariadb}"
tools/mariadb.sh start
# The tests' user settings start as a new user's (Mono keeps them under XDG_DATA_HOME).
export XDG_DATA_HOME="$(mktemp -d)"
trap 'tools/mariadb.sh stop >/dev/null 2>&1; rm -rf "$XDG_DATA_HOME"' EXIT

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mapfile -t assemblies < <(ls tests/*/bin/Debug/*.Tests.dll)

log=$(mktemp)
status=0
# Each test assembly in a process of its own, with a time limit, so that one that hangs cannot stall the rest.
for assembly in "${assemblies[@]}"; do
    MONO_IOMAP=all timeout 900 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" "$assembly" -parallel none 2>&1 | tee -a "$log" || status=$?
done

# One closing line with the totals of every test assembly.
awk -F'[:,]' '/Total: +[0-9]+, Errors:/ { t += $2; e += $4; f += $6; s += $8 }
     END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, f + e, s }' "$log"
rm -f "$log"
exit $status
