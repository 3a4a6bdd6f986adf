#!/usr/bin/env bash
# Part of the update web service stand-in: points the Downloader at it on this machine by writing the endpoint
# overrides that CyvizaWcfServiceConfiguration reads into the registry stand-in's store.
# Usage: use-stand-in.sh PORT   (store: $CYVIZA_REGISTRY_ROOT, default ~/.cyviza-registry)
set -euo pipefail
port="${1:?usage: use-stand-in.sh PORT}"
key="${CYVIZA_REGISTRY_ROOT:-$HOME/.cyviza-registry}/HKEY_LOCAL_MACHINE/Software/Wow6432Node/Cyviza/Overrides/WcfUpdateServices"
mkdir -p "$key"
for service in Control Streaming SelfUpdate; do
  echo Http > "$key/${service}Protocol"
  echo "http://127.0.0.1:$port/UpdateService-v2.0/${service}Service.svc" > "$key/${service}UrlHttp"
done
echo "Downloader points at http://127.0.0.1:$port/UpdateService-v2.0/ ($key)"
