#!/usr/bin/env bash
# Printer stand-in: a printer is a device and is not rebuilt. This sets up Debian's CUPS with the
# cups-pdf backend as the default printer "PDF", so 印刷プレビュー and 印刷 have a printer under
# Mono; a printed page lands as a PDF in $HOME/PDF/.
set -euo pipefail
if ! dpkg -s cups printer-driver-cups-pdf >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y cups printer-driver-cups-pdf
fi
service cups start
lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
