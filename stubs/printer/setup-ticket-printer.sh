#!/usr/bin/env bash
# Stand-in for the ticket printer: a CUPS queue "TicketPDF" (cups-pdf) that writes each printed page as a PDF to ~/PDF.
# Run as root; safe to run again.
set -eu
if ! dpkg -s cups printer-driver-cups-pdf >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y cups printer-driver-cups-pdf
fi
# start the scheduler unless one answers (a cupsd that is still listed but exiting does not), until it answers
for i in $(seq 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; cupsd 2>/dev/null || true; sleep 0.2; done
lpstat -p TicketPDF >/dev/null 2>&1 ||
  lpadmin -p TicketPDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
