#!/usr/bin/env bash
# FTP/FTPS/SFTP tests: vsftpd and OpenSSH's sshd from Debian, plus openssl for the test certificate.
# The tests start their own instances on 127.0.0.1 (free ports, temporary config, key and certificate) and stop them;
# nothing here is left running: package scripts may not start the services (policy-rc.d), and any that did are stopped.
set -euo pipefail
missing=()
[ -x /usr/sbin/vsftpd ] || missing+=(vsftpd)
[ -x /usr/sbin/sshd ] || missing+=(openssh-server)
command -v openssl >/dev/null || missing+=(openssl)
if [ ${#missing[@]} -gt 0 ]; then
  policy=/usr/sbin/policy-rc.d; made=
  if [ ! -e "$policy" ]; then printf '#!/bin/sh\nexit 101\n' > "$policy"; chmod +x "$policy"; made=1; fi
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${missing[@]}"
  [ -n "$made" ] && rm -f "$policy"
  for s in vsftpd ssh; do
    if command -v systemctl >/dev/null && systemctl is-active --quiet "$s" 2>/dev/null; then
      systemctl stop "$s" || true; systemctl disable "$s" 2>/dev/null || true
    fi
  done
fi
# vsftpd and sshd want these (privilege separation, the empty secure chroot)
mkdir -p /run/sshd /var/run/vsftpd/empty
# the test user the servers sign in (its password is set by the tests for their own run)
id jdftp >/dev/null 2>&1 || useradd -m -s /bin/bash jdftp
