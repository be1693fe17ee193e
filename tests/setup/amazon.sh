#!/usr/bin/env bash
# Amazon S3 tests: they start moto's S3 server (moto_server, Python) on 127.0.0.1 themselves.
# PyPI is not reachable here, so it cannot be installed by this script: it has to be on the machine image.
if command -v moto_server >/dev/null || [ -x "$HOME/.pyenv/shims/moto_server" ]; then
  exit 0
fi
echo "tests/setup/amazon.sh: moto_server is missing; install it with: pip install 'moto[server]'" >&2
exit 1
