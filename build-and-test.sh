#!/usr/bin/env bash
# Builds every project and the native stand-ins, then runs the tests under Mono, each run with a
# fresh registry (Mono keeps HKCU under $HOME/.mono/registry and HKLM under MONO_REGISTRY_PATH).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build LicensingDashboard.slnx
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export HOME="$(mktemp -d)" MONO_REGISTRY_PATH="$(mktemp -d)"
mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow
