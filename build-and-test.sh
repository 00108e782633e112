#!/usr/bin/env bash
# Builds every project and runs the xunit tests under Mono. Windows need an X display: run it under `xvfb-run -a`.
set -u
cd "$(dirname "$0")"
dotnet build VIRTUi2.slnx -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
log=$(mktemp)
MONO_IOMAP=all mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow "$@" | tee "$log"
rc=${PIPESTATUS[0]}
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" | tail -1 |
  while read -r total errors failed skipped; do
    echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
  done
rm -f "$log"
exit "$rc"
