#!/usr/bin/env bash
# Start script, the README's start command: runs ValvoRa.exe under Mono as its users run it on
# Windows, with the switches it is given (/TRAY, /DEBUG, /LANG=xx). It makes a run folder that holds
# %SystemRoot%/system32 (the working folder ValvoRa gives Notepad and Explorer) and two stand-ins
# first on PATH: "notepad.exe " (the name ends in a space, which a Windows checkout cannot hold, so
# it is written here) prints the file, explorer.exe lists the folder. Mono runs under the name
# ValvoRa, so that the one-instance check finds a running copy by its process name.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
run="${TMPDIR:-/tmp}/ValvoRaRun"
mkdir -p "$run/%SystemRoot%/system32"
printf '#!/bin/sh\n# Stand-in for Notepad: prints the file.\nf=$(printf "%%s" "$1" | tr "\\\\\\\\" /)\necho "Notepad: $f"\ncat "$f"\n' > "$run/notepad.exe "
printf '#!/bin/sh\n# Stand-in for Explorer: lists the folder.\necho "Explorer: $1"\nls -l "$1"\n' > "$run/explorer.exe"
chmod +x "$run/notepad.exe " "$run/explorer.exe"
mono=$(readlink -f "$(command -v mono)")
[ -x "$run/ValvoRa" ] || ln -f "$mono" "$run/ValvoRa" 2>/dev/null || cp "$mono" "$run/ValvoRa"
cd "$run"
export PATH="$run:$PATH" MONO_IOMAP=all
exec "$run/ValvoRa" "$top/002_ValvoRa/bin/Debug/net48/ValvoRa.exe" "$@"
