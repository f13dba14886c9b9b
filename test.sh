#!/usr/bin/env bash
# Builds the solution and runs all tests (net48 under Mono). Installs Mono from Debian if missing.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi
dotnet test DraneVan.sln
