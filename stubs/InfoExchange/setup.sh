#!/usr/bin/env bash
# Makes the Information Exchange stand-in's self-signed certificate for localhost (cert/, kept out
# of git) when it is absent, and puts it into the machine's trust and Mono's. Idempotent.
# The subject is not the bare "CN=localhost": Mono's store keeps one certificate per subject
# (file <subject hash>.0), so another stand-in's localhost certificate would replace this one.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
cert="$here/cert/localhost.crt"
key="$here/cert/localhost.key"
trusted=/usr/local/share/ca-certificates/transfer-manager-infoexchange.crt
subject="/O=Transfer Manager stand-ins/OU=Information Exchange/CN=localhost"

if [ ! -s "$cert" ] || [ ! -s "$key" ] || ! openssl x509 -in "$cert" -noout -subject | grep -q "OU = Information Exchange"; then
	mkdir -p "$here/cert"
	openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "$subject" \
		-keyout "$key" -out "$cert" \
		-addext "subjectAltName=DNS:localhost,IP:127.0.0.1,IP:::1" \
		-addext "basicConstraints=critical,CA:TRUE" \
		-addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
		-addext "extendedKeyUsage=serverAuth" 2>/dev/null
	chmod 600 "$key"
fi

if ! cmp -s "$cert" "$trusted" || [ ! -f "$here/cert/.mono-synced" ]; then
	cp "$cert" "$trusted"
	update-ca-certificates >/dev/null 2>&1
	cert-sync --quiet /etc/ssl/certs/ca-certificates.crt >/dev/null
	cp "$cert" "$here/cert/.mono-synced"
fi
