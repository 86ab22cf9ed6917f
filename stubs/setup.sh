#!/usr/bin/env bash
# Prepares this machine to stand in for the Windows host that CreatePS expects: installs from
# Debian's packages what the build, the tests and the example need when it is missing, starts
# cupsd when it is not running and adds the printer queues that the tests and the example use.
set -e
need=()
for p in mono-devel libmono-system-windows-forms4.0-cil libgdiplus xvfb xauth cups-daemon cups-client gcc; do
  dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${need[@]}"
fi
# CUPS: the printer queues. PSPrinter is the printer that CreatePS switches to; OtherPrinter is
# the default before a job switches away from it.
if ! lpstat -r 2>/dev/null | grep -q "is running"; then
  cupsd
  for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "is running" && break; sleep 0.2; done
fi
for q in PSPrinter OtherPrinter; do
  lpstat -p "$q" >/dev/null 2>&1 || lpadmin -p "$q" -E -v file:///dev/null 2>/dev/null
done
lpstat -d 2>/dev/null | grep -q OtherPrinter || lpadmin -d OtherPrinter
exit 0
