#!/usr/bin/env bash
# Builds the solution and runs all tests (net48 under Mono). The site tests talk to the running
# site over HTTP, so start.sh runs first when the site does not answer.
set -euo pipefail
cd "$(dirname "$0")"
curl -fs -o /dev/null http://127.0.0.1:8080/default.aspx 2>/dev/null || bash start.sh
dotnet test DraneVan.sln
