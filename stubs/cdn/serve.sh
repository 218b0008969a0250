#!/usr/bin/env bash
# Stand-in for the game's CDN: lays out a folder whose StreamingAssets/ holds version 1.0.1, the
# asset list and the code library it lists (stubs/Main's DLL, built by `dotnet build example`), then
# serves it with python3 -m http.server on 127.0.0.1. Usage: serve.sh [port] (8080 by default).
set -euo pipefail
port=${1:-8080}
here=$(cd "$(dirname "$0")" && pwd)
dll="$here/../Main/bin/Debug/net10.0/Main.dll"
dir=$(mktemp -d)
mkdir -p "$dir/StreamingAssets/StreamingAssets"
cp "$dll" "$dir/StreamingAssets/StreamingAssets/assembly-csharp.assetbundle"
printf 'apk:1.0\nres:1.0.1\n' > "$dir/StreamingAssets/version.assetbundle"
printf 'StreamingAssets/assembly-csharp.assetbundle\n%s\n%s\n' "$(md5sum < "$dll" | cut -d' ' -f1)" "$(stat -c %s "$dll")" > "$dir/StreamingAssets/assetslist.assetbundle"
echo "CDN on http://127.0.0.1:$port/ from $dir"
exec python3 -m http.server "$port" --bind 127.0.0.1 --directory "$dir"
