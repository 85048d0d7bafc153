#!/bin/bash
# Installs what a new machine lacks, builds every project and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
source scripts/setup.sh
source scripts/database.sh
dotnet build ProcessModeler.sln -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
run=$(mktemp -d)
result=$run/result.xml
# The tests run in a home of their own: Mono keeps the add-in's preferences and licence state in the
# home's registry, so a run starts from none of what an earlier (or crashed) run or the user left there.
mkdir "$run/home"
status=0
HOME="$run/home" xvfb-run -a mono "$runner" tests/ProcessModeler.Tests/bin/Release/ProcessModeler.Tests.dll -noappdomain -xml "$result" "$@" || status=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $status
