#!/bin/bash
# Builds everything (the native stand-ins in stubs/ too) and runs the tests under Xvfb
# (-noshadow: Mono finds the native stand-ins beside the assemblies in bin/; -noreset: an Xvfb that
# resets between clients sometimes refused the test process its display).
# bash build.sh          build and test
# bash build.sh --no-test   build only
set -e
cd "$(dirname "$0")"
mkdir -p bin
for c in stubs/*/*.c; do
    [ -e "$c" ] || continue
    gcc -shared -fPIC -O2 -o "bin/lib$(basename "$c" .c).so" "$c"
done
dotnet build DyPlayRalvaRo.slnx -nologo -v q
[ "$1" = "--no-test" ] && exit 0
export ALSA_CONFIG_PATH=$PWD/stubs/alsa/asound.conf
# The tests keep what they store (eChatMain's clip store among it) in a folder of their own, removed afterwards.
export XDG_DATA_HOME=$(mktemp -d); trap 'rm -rf "$XDG_DATA_HOME"' EXIT
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
# Each part's tests run in a process of their own, so that one part's threads and windows
# do not hold up another's.
status=0; rm -f bin/results-*.xml
for part in MySocket DyPlay RalvaRo; do
    xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono "$runner" bin/Tests.dll -namespace Tests.$part \
        -parallel none -noshadow -appdomains denied -xml bin/results-$part.xml || status=$?
done
python3 - <<'PY'
import glob, xml.etree.ElementTree as E
a = [E.parse(f).getroot().find('assembly') for f in glob.glob('bin/results-*.xml')]
print('%d passed, %d failed' % (sum(int(x.get('passed')) for x in a), sum(int(x.get('failed')) + int(x.get('errors')) for x in a)))
PY
exit $status
