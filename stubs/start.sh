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
cat > "$run/notepad.exe " <<'STANDIN'
#!/bin/sh
# Stand-in for Notepad: prints the file. Mono's argument parsing drops the backslash of the
# Windows path ValvoRa gives, so the separator is put back where the file is found.
f=$1; d=${f%/*}; n=${f##*/}; i=1
while [ ! -f "$f" ] && [ $i -lt ${#n} ]; do
    f="$d/$(printf '%s' "$n" | cut -c1-$i)/$(printf '%s' "$n" | cut -c$((i + 1))-)"; i=$((i + 1))
done
echo "Notepad: $f"
cat "$f"
STANDIN
cat > "$run/explorer.exe" <<'STANDIN'
#!/bin/sh
# Stand-in for Explorer: lists the folder.
echo "Explorer: $1"
ls -l "$1"
STANDIN
chmod +x "$run/notepad.exe " "$run/explorer.exe"
mono=$(readlink -f "$(command -v mono)")
[ -x "$run/ValvoRa" ] || ln -f "$mono" "$run/ValvoRa" 2>/dev/null || cp "$mono" "$run/ValvoRa"
cd "$run"
export PATH="$run:$PATH" MONO_IOMAP=all
exec "$run/ValvoRa" "$top/002_ValvoRa/bin/Debug/net48/ValvoRa.exe" "$@"
