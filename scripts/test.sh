#!/bin/bash
# 编译并运行测试(MariaDB 上的测试数据库 PoliceHealthTest)
set -e
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
bash "$ROOT/scripts/setup.sh" PoliceHealthTest >/dev/null
dotnet build "$ROOT/tests/WebUI.Tests/WebUI.Tests.csproj" -nologo -v q
RUNNER="$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472)/xunit.console.exe"
status=0
mono "$RUNNER" "$ROOT/tests/WebUI.Tests/bin/WebUI.Tests.dll" -noshadow -xml "$ROOT/tests/WebUI.Tests/bin/results.xml" || status=$?
python3 - "$ROOT/tests/WebUI.Tests/bin/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed")
PY
exit $status
