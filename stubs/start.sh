#!/usr/bin/env bash
# Runs VTradePro on this machine against its stand-in servers (stubs/StandIns, all on 127.0.0.1 at the ports of
# VTradePro/App.config): builds the stand-ins and the program if needed, starts the stand-ins in the background,
# writes the client's local start files (%AppData%/SelvaRiaPro/*.xlsx), runs the program under mono (under xvfb-run
# when there is no display) and stops the stand-ins when the program exits.
# Needs: dotnet SDK, mono (apt-get install -y mono-complete libgdiplus; xvfb too without a display).
# Log in with a strategy number and its passwords from stubs/StandIns/Data/accounts.json (e.g. S1001 / Pass1234,
# trade password Trade1234).
set -euo pipefail
cd "$(dirname "$0")/.."

standins=stubs/StandIns/bin/Debug/net48/StandIns.exe
program=VTradePro/bin/Debug/net48/VTradePro.exe
log="${TMPDIR:-/tmp}/vtradepro-standins.log"

# true when the file is missing or any source, project or data file of the repository is newer
stale() {
    [ ! -f "$1" ] || [ -n "$(find . -path ./.git -prune -o \( -name bin -o -name obj \) -prune -o -newer "$1" \
        \( -name '*.cs' -o -name '*.csproj' -o -name '*.props' -o -name '*.config' -o -path '*/StandIns/Data/*' \) -print -quit)" ]
}

if stale "$standins"; then
    dotnet build stubs/StandIns/StandIns.csproj -v q -nologo
fi
if stale "$program"; then
    dotnet build VTradePro/VTradePro.csproj -v q -nologo
fi

# The program names Windows folders such as %USERPROFILE%\AppData\Roaming; give them a home here, and let
# %AppData% (Mono's ApplicationData, from XDG_CONFIG_HOME) be that same folder, as on Windows.
export USERPROFILE="${USERPROFILE:-$HOME}"
export XDG_CONFIG_HOME="${XDG_CONFIG_HOME:-$USERPROFILE/AppData/Roaming}"

mono "$standins" > "$log" 2>&1 &
standins_pid=$!
trap 'kill "$standins_pid" 2>/dev/null || true' EXIT
for _ in $(seq 1 100); do
    grep -q "stand-ins running" "$log" && break
    if ! kill -0 "$standins_pid" 2>/dev/null; then
        cat "$log" >&2
        exit 1
    fi
    sleep 0.2
done
echo "stand-ins running (log: $log)"

mono "$standins" --write-files

export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then
    mono "$program" "$@"
else
    xvfb-run -a mono "$program" "$@"
fi
