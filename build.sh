#!/bin/bash
# Builds everything (the native stand-ins in stubs/ too) and runs the tests under Xvfb
# (-noshadow: Mono finds the native stand-ins beside the assemblies in bin/).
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
export MONO_IOMAP=all
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
status=0; rm -f bin/results.xml
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" bin/Tests.dll -parallel none -noshadow -xml bin/results.xml || status=$?
python3 -c "import xml.etree.ElementTree as E; a=E.parse('bin/results.xml').getroot().find('assembly'); print('%s passed, %s failed' % (a.get('passed'), int(a.get('failed')) + int(a.get('errors'))))"
exit $status
