#!/usr/bin/env python3
"""Stand-in for the PDF reader (Adobe Reader, Foxit Reader) and the system printer behind it.
Called with the reader's print arguments ("/n /t /s /o /h <file> <printer>" or "/t <file> <printer>"),
it copies the PDF into PDFREADER_OUTPUT/<printer>/ (default /tmp/fiskalizator-printouts) and adds a
line to PDFREADER_OUTPUT/jobs.log: printer, file name, size, and "printed" or "refused" (not a PDF)."""
import os
import shutil
import sys
import time

if len(sys.argv) < 3:
    sys.exit("usage: pdfreader.py [/n /s /o /h] /t <file> <printer>")
source, printer = sys.argv[-2], sys.argv[-1]
output = os.environ.get("PDFREADER_OUTPUT", "/tmp/fiskalizator-printouts")
folder = os.path.join(output, printer.replace("/", "_") or "default")
os.makedirs(folder, exist_ok=True)
with open(source, "rb") as f:
    data = f.read()
status = "printed" if data.startswith(b"%PDF") else "refused"
name = "%d-%d.pdf" % (time.time_ns(), os.getpid())
if status == "printed":
    shutil.copyfile(source, os.path.join(folder, name))
with open(os.path.join(output, "jobs.log"), "a") as log:
    log.write("%s\t%s\t%d\t%s\n" % (printer, name, len(data), status))
sys.exit(0 if status == "printed" else 1)
