#!/usr/bin/env bash
# Builds the installer-helper checks for net48 and runs them under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -c Release Elvevo.Cloud.Install.Tests.csproj
mono bin/Release/net48/Elvevo.Cloud.Install.Tests.exe
