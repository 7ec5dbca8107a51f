#!/usr/bin/env bash
# Installs what is missing, starts MariaDB, builds and runs all tests (under Mono and Xvfb).
set -eu -o pipefail
cd "$(dirname "$0")/.."
ROOT=$PWD
TEST_PROJECTS="${TEST_PROJECTS:-LibraryTests DataAccessTests GuiTests SolneTecTests BusinessLayerTests ModulesTests ExportPrintingTests DialogTests ClientCaseTests AddInTests PaymentImportTests ClientTests PermissionTests ActivityTests MailTests AccountingExportTests LetterExportTests InvoicingTests WebModuleTests AccountingLinkTests}"

need=""
for p in mono-devel libgdiplus xvfb xauth mariadb-server fonts-dejavu-core fonts-liberation ghostscript python3-aiosmtpd; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
# The stand-in printer needs a CUPS scheduler alone, without its recommended drivers.
dpkg -s cups-daemon cups-client >/dev/null 2>&1 \
  || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends cups-daemon cups-client >/dev/null; }

# A private MariaDB server on 127.0.0.1:3306 for the tests.
D=${IXMEMEX_DB_DIR:-/tmp/ixmemex-mariadb}
if ! mysqladmin --socket="$D/sock" ping >/dev/null 2>&1; then
  rm -rf "$D" && mkdir -p "$D"
  mysql_install_db --user=root --datadir="$D" >/dev/null
  mysqld --user=root --datadir="$D" --socket="$D/sock" --port=3306 --bind-address=127.0.0.1 >"$D/log" 2>&1 &
  for _ in $(seq 60); do mysqladmin --socket="$D/sock" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql --socket="$D/sock" -uroot -e "CREATE USER IF NOT EXISTS 'ixmemex'@'127.0.0.1' IDENTIFIED BY 'ixmemex'; GRANT ALL ON *.* TO 'ixmemex'@'127.0.0.1' WITH GRANT OPTION;"
export IXMEMEX_TEST_MYSQL="Server=127.0.0.1;Port=3306;Uid=ixmemex;Pwd=ixmemex"
export MONO_IOMAP=all

# The stand-in printer (a private CUPS queue) for the print jobs.
bash stubs/StandInPrinter/start.sh
export CUPS_SERVER=/tmp/ixmemex-cups/cups.sock

dlls=""
for t in $TEST_PROJECTS; do
  dotnet build "tests/$t/$t.csproj" --artifacts-path "$ROOT/artifacts" -nologo -clp:ErrorsOnly
  dlls="$dlls $ROOT/artifacts/bin/$t/debug/$t.dll"
done

# Each test assembly runs in its own Mono process, bounded in time. Mono at times aborts while it unloads a test's
# app domain after the tests have run; such a run (killed by a signal, or timed out) is repeated once. MERP crash
# reporting, which can hang after such an abort, is off.
export MONO_DEBUG=no-gdb-backtrace MONO_CRASH_NOFILE=1
: >"$ROOT/artifacts/test.log"
rc=0
set +e
for dll in $dlls; do
  for try in 1 2; do
    timeout -k 10 300 xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" "$dll" -noshadow >"$ROOT/artifacts/one.log" 2>&1
    r=$?
    cat "$ROOT/artifacts/one.log"
    [ "$r" -lt 124 ] && break
  done
  cat "$ROOT/artifacts/one.log" >>"$ROOT/artifacts/test.log"
  [ "$r" -ne 0 ] && rc=$r
done
set -e
total=$( (grep -oE "Total: +[0-9]+" "$ROOT/artifacts/test.log" || true) | awk '{s+=$2} END {print s+0}')
failed=$( (grep -oE "(Errors|Failed): +[0-9]+" "$ROOT/artifacts/test.log" || true) | awk '{s+=$2} END {print s+0}')
echo "$((total - failed)) passed, $failed failed"
exit "$rc"
