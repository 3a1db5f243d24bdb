#!/usr/bin/env bash
# Builds the whole solution and runs every test; prints one line "N passed, N failed".
set -u
cd "$(dirname "$0")"
export LANG=C.UTF-8 MONO_IOMAP=all DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1

missing=()
for p in mono-devel xvfb xauth fonts-wqy-zenhei; do
    dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

if ! dotnet build Enterprise.sln -nologo -v q; then
    echo "0 passed, 1 failed"
    exit 1
fi

rm -rf TestResults
# -noreset: each WorkPlatform test's child is the only X client, and a server reset between children can refuse the next.
xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" dotnet test Enterprise.sln --no-build -nologo \
    --logger "trx" --results-directory TestResults
rc=$?

python3 - <<'PY'
import glob, xml.etree.ElementTree as ET
passed = failed = 0
for f in glob.glob("TestResults/**/*.trx", recursive=True):
    for c in ET.parse(f).getroot().iter():
        if c.tag.endswith("Counters"):
            passed += int(c.get("passed", 0))
            failed += int(c.get("failed", 0)) + int(c.get("error", 0)) + int(c.get("timeout", 0)) + int(c.get("aborted", 0))
print(f"{passed} passed, {failed} failed")
PY
exit $rc
