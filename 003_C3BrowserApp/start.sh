#!/usr/bin/env bash
# Starts the web back end (C3WebApp.Program.Main) in one mode, with the tester stand-in on loopback.
# Usage: 003_C3BrowserApp/start.sh C3_TPR|C3_TPT|MPP_TPR|MPP_TPT [PACKET_FILE]
#   C3_TPR: C3:TPR on port 3003   C3_TPT: C3:TPT on 3004   MPP_TPR: MP:TPR on 2002   MPP_TPT: MP:TPT on 2004
# Build first: dotnet build 003_C3BrowserApp/C3BrowserApp.csproj and stubs/TesterStandIn/TesterStandIn.csproj.
# Needs gcc for the path stand-in (stubs/BackslashPaths).
# Settings (environment): RUN_DIR (data root, default 003_C3BrowserApp/bin/run/<MODE>),
#   BRIVATRA_TESTER_ADDRESS (where the stand-in listens and the link connects, default 127.0.0.1:5002),
#   BRIVATRA_TESTER_PACKETS or PACKET_FILE (Qi packets the stand-in plays when a capture starts, e.g.
#   stubs/TesterStandIn/packets.txt; format in stubs/TesterStandIn/README.md).
set -e
MODE="$1"
case "$MODE" in
    C3_TPR|C3_TPT|MPP_TPR|MPP_TPT) ;;
    *) echo "usage: $0 C3_TPR|C3_TPT|MPP_TPR|MPP_TPT" >&2; exit 2 ;;
esac
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(dirname "$HERE")"
PACKETS="${2:-$BRIVATRA_TESTER_PACKETS}"
[ -z "$PACKETS" ] || PACKETS="$(realpath "$PACKETS")"
EXE_DIR="$HERE/bin/Debug"

# The program reads its mode from appconfiguration.bin next to the exe.
cp "$HERE/appconfiguration/$MODE/appconfiguration.bin" "$EXE_DIR/appconfiguration.bin"

# The Host builds its folders from %HOMEDRIVE%\BRIVATRA\ (HOMEDRIVE must be 2 characters); "./" puts them in
# the run folder. Mono 6.8 maps backslashes in Path's functions (MONO_IOMAP) but not in folder calls: the
# preloaded stand-in stubs/BackslashPaths maps them there, so the program's paths are nested folders.
SHIM="$ROOT/stubs/BackslashPaths/libbackslashpaths.so"
[ "$SHIM" -nt "$ROOT/stubs/BackslashPaths/backslashpaths.c" ] || gcc -shared -fPIC -O2 -o "$SHIM" "$ROOT/stubs/BackslashPaths/backslashpaths.c" -ldl
RUN_DIR="${RUN_DIR:-$HERE/bin/run/$MODE}"
mkdir -p "$RUN_DIR"
cd "$RUN_DIR"
export HOMEDRIVE="./"
# The .NET version check reads the registry; under Mono it reads this folder.
export MONO_REGISTRY_PATH="$HERE/monoregistry"
export BRIVATRA_TESTER_ADDRESS="${BRIVATRA_TESTER_ADDRESS:-127.0.0.1:5002}"

# The stand-in plays the tester of the mode: its system data in the layout the mode reads.
mono "$ROOT/stubs/TesterStandIn/bin/Debug/TesterStandIn.exe" "$BRIVATRA_TESTER_ADDRESS" "$MODE" ${PACKETS:+--packets "$PACKETS"} &
STANDIN_PID=$!
trap 'kill $STANDIN_PID 2>/dev/null' EXIT

MONO_IOMAP=all LD_PRELOAD="$SHIM" mono "$EXE_DIR/C3BrowserApp.exe"
