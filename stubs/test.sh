#!/bin/bash
# Builds everything and runs all tests under Xvfb with the stand-ins they need.
set -e
cd "$(dirname "$0")/.."
dotnet build VNCAdmin2.slnx -c Release
. stubs/services.sh "$(mktemp -d)"
xvfb-run -a dotnet test VNCAdmin2.slnx -c Release --no-build
