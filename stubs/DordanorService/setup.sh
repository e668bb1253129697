#!/usr/bin/env bash
# STAND-IN setup for the DORDANOR exchange service: makes the self-signed certificate for
# "localhost" and 127.0.0.1 in cert/ (git-ignored) when it is absent, and puts it in the machine's
# trust: /usr/local/share/ca-certificates + update-ca-certificates, then cert-sync for Mono.
# Safe to run again: an existing certificate is kept (remade only within 30 days of its end), and
# the trust steps only add what is missing. The SAN names 127.0.0.1 also as a DNS name, since
# Mono's TLS (btls) checks an address-named host against DNS names only.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
cert="$here/cert/localhost.crt"
key="$here/cert/localhost.key"
trusted=/usr/local/share/ca-certificates/dordanor-stand-in.crt
sudo=""
[ "$(id -u)" -eq 0 ] || sudo="sudo"

if [ ! -s "$cert" ] || [ ! -s "$key" ] || ! openssl x509 -in "$cert" -noout -checkend 2592000 >/dev/null; then
	mkdir -p "$here/cert"
	openssl req -x509 -newkey rsa:2048 -sha256 -nodes -days 3650 \
		-keyout "$key" -out "$cert" -subj "/CN=localhost" \
		-addext "subjectAltName=DNS:localhost,IP:127.0.0.1,DNS:127.0.0.1" \
		-addext "basicConstraints=critical,CA:TRUE" \
		-addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
		-addext "extendedKeyUsage=serverAuth" 2>/dev/null
	chmod 600 "$key"
	echo "setup.sh: made $cert"
fi

if ! cmp -s "$cert" "$trusted"; then
	$sudo cp "$cert" "$trusted"
	$sudo update-ca-certificates >/dev/null
	echo "setup.sh: $trusted is trusted"
fi
if command -v cert-sync >/dev/null; then
	$sudo cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
else
	echo "setup.sh: no cert-sync (mono-devel): Mono will not trust the certificate yet" >&2
fi
