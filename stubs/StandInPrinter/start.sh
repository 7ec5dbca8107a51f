#!/usr/bin/env bash
# Stand-in printer (a device that can't be had here). Mono's System.Drawing.Printing lists its printers and
# paper sizes through CUPS; this starts a private CUPS scheduler (Debian packages cups-daemon, cups-client)
# with one A4 queue named "Ixmemex PDF Printer" (the printer PdfFacade looks for) on a socket in $DIR.
# The queue takes the PostScript that Mono sends and hands it unfiltered to the backend ixmemex-pdf, the PDF
# printer, which writes it as a PDF to the file named in the printing user's registry. Idempotent.
# Then: export CUPS_SERVER=$DIR/cups.sock   (DIR defaults to /tmp/ixmemex-cups)
set -eu
DIR=${IXMEMEX_CUPS_DIR:-/tmp/ixmemex-cups}
HERE=$(cd "$(dirname "$0")" && pwd)
running() { CUPS_SERVER="$DIR/cups.sock" lpstat -r 2>/dev/null | grep -q "is running"; }
if running; then exit 0; fi
rm -rf "$DIR" && mkdir -p "$DIR/ppd" "$DIR/spool" "$DIR/cache" "$DIR/state" "$DIR/log" "$DIR/bin/backend" && chmod 755 "$DIR"
# A backend without rights for others runs as root, so it can read the printing user's registry.
install -m 700 "$HERE/ixmemex-pdf" "$DIR/bin/backend/ixmemex-pdf"
ln -s /usr/lib/cups/daemon "$DIR/bin/daemon"
cat > "$DIR/cups-files.conf" <<CONF
ServerRoot $DIR
RequestRoot $DIR/spool
CacheDir $DIR/cache
StateDir $DIR/state
TempDir $DIR/spool
ServerBin $DIR/bin
AccessLog $DIR/log/access_log
ErrorLog $DIR/log/error_log
PageLog $DIR/log/page_log
User nobody
Group nogroup
CONF
cat > "$DIR/cupsd.conf" <<CONF
Listen $DIR/cups.sock
LogLevel warn
Browsing No
WebInterface No
PreserveJobFiles No
DefaultAuthType None
<Location />
  Order allow,deny
  Allow all
</Location>
CONF
cat > "$DIR/printers.conf" <<CONF
<DefaultPrinter Ixmemex PDF Printer>
Info Stand-in printer
DeviceURI ixmemex-pdf:/
ErrorPolicy abort-job
State Idle
Accepting Yes
Shared No
</DefaultPrinter>
CONF
cp "$HERE/standin.ppd" "$DIR/ppd/Ixmemex PDF Printer.ppd"
cupsd -f -c "$DIR/cupsd.conf" -s "$DIR/cups-files.conf" >"$DIR/log/stdout" 2>&1 &
for _ in $(seq 30); do running && exit 0; sleep 0.5; done
echo "stand-in printer did not start, see $DIR/log" >&2; exit 1
