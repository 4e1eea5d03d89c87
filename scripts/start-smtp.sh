#!/usr/bin/env bash
# Runs the SMTP stand-in (Debian's python3-aiosmtpd) on 127.0.0.1:2525 in the foreground; each mail
# is kept as a file in run/mail.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p run
exec /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox run/mail
