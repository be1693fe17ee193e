#!/usr/bin/env bash
# Azure tests: Azurite (npm) serves blobs, queues and tables; the tests start it on free ports and stop it.
# The file-share stand-in (stubs/AzureFileService) runs on Node, which npm brings.
set -euo pipefail
if ! command -v npm >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y nodejs npm
fi
if ! command -v azurite >/dev/null; then
  npm install -g azurite@3
fi
