#!/usr/bin/env bash
# Stand-in for the communities' DNS: points www.<domain> of every community in src/Switcher.json,
# and the notices host, at this machine (127.0.0.1) in /etc/hosts.
set -euo pipefail
dir=$(cd "$(dirname "$0")" && pwd)
names=$(grep -o '"Domain": *"[^"]*"' "$dir/../../src/Switcher.json" | sed 's/.*"\([^"]*\)"$/www.\1/')
for name in $names notices.gardarex.example; do
	grep -Eq "^127\.0\.0\.1[[:space:]]+$name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done
