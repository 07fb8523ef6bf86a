#!/usr/bin/env bash
# Runs every test: starts the example site with its own port (TEST_PORT, 8090), site folder and
# farm file, runs the xunit tests and the client script's test against it, then stops it.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
export PORT=${TEST_PORT:-8090}
export SITE_DIR=$(mktemp -d)
export SHAREPOINT_FARM_FILE=$SITE_DIR/farm.xml
bash "$root/example/start.sh" > "$SITE_DIR/start.log" 2>&1 &
site=$!
trap 'kill $site; wait $site || true; rm -rf "$SITE_DIR"' EXIT
for try in $(seq 120); do
    curl -sf "http://127.0.0.1:$PORT/" > /dev/null && break
    kill -0 $site 2> /dev/null && [ $try -lt 120 ] || { cat "$SITE_DIR/start.log"; exit 1; }
    sleep 1
done
dotnet test "$root/FontsizeChange.slnx"
cd "$root" && npm test
