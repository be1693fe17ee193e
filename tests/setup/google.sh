#!/usr/bin/env bash
# Google Cloud Storage tests: the stand-in XML API server (stubs/GcsXmlServer/server.py) needs only python3.
set -euo pipefail
if ! command -v python3 >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y python3
fi
