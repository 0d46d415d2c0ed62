#!/usr/bin/env bash
# Starts the program with its stand-ins: the sign-in stand-in (5002), the spaces API stand-in (5080)
# and the web app (5000). Ctrl+C, or the end of this script, stops all three.
set -e
cd "$(dirname "$0")"
[ -d stubs/signin/node_modules ] || (cd stubs/signin && npm ci)
trap 'trap - EXIT; kill 0' EXIT INT TERM
(cd stubs/signin && node index.js) &
dotnet run --project stubs/SpacesApi --urls http://localhost:5080 &
dotnet run --project src/JalvaNia.Web --urls http://localhost:5000 &
wait
