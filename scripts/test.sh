#!/bin/bash
# Builds, starts the site and the servers the tests need, runs every test, stops what it started.
# Exits non-zero on any failure; its last line is the plain count "N passed, N failed".
cd "$(dirname "$0")/.."
WITH_TEST_PAGES=1 bash scripts/start.sh || { bash scripts/start.sh stop; echo "0 passed, 1 failed"; exit 1; }
dotnet test CyleLio.slnx --no-build -m:1 2>&1 | tee run/site-8080/test.log
status=${PIPESTATUS[0]}
bash scripts/start.sh stop >/dev/null 2>&1
passed=$(grep -oE 'Passed: +[0-9]+' run/site-8080/test.log | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE 'Failed: +[0-9]+' run/site-8080/test.log | awk '{s+=$2} END {print s+0}')
[ "$status" -ne 0 ] && [ "$failed" -eq 0 ] && failed=1
echo "$passed passed, $failed failed"
exit $status
