#!/bin/bash
# Builds the program and starts it with the stand-ins it needs (data in data/).
set -e
cd "$(dirname "$0")/.."
dotnet build VNCAdmin2.slnx -c Release
. stubs/services.sh data
cd src/VNCAdmin2/bin/Release/net48
mono VNCAdmin2.exe
