#!/bin/bash
# Stands in for the domain's Active Directory on this machine: the domain is this host.
# Usage: bash ldap.sh DATADIR  -- (re)creates DATADIR, starts slapd on port 389 with suffix
# DC=<hostname> and the user `id -un`; stop: kill $(cat DATADIR/slapd.pid)
# Listens on 127.0.0.1 and on this host's own addresses (hostname -I): Mono resolves its own
# host name to those, not to the 127.0.0.1 of /etc/hosts.
set -e
D=$(realpath -m "${1:?usage: ldap.sh DATADIR}"); S=$(dirname "$(realpath "$0")")
H=$(hostname); U=$(id -un); B=DC=${H//./,DC=}
rm -rf "$D"; mkdir -p "$D/db"
cat >"$D/slapd.conf" <<C
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $S/ad.schema
pidfile $D/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "$B"
directory $D/db
access to * by * read
C
slapadd -q -f "$D/slapd.conf" <<L
dn: $B
objectClass: domain
dc: ${H%%.*}

dn: CN=Users,$B
objectClass: organizationalRole
cn: Users

dn: CN=$U,CN=Users,$B
objectClass: inetOrgPerson
objectClass: securityPrincipal
cn: $U
sn: $U
sAMAccountName: $U
telephoneNumber: 4321
L
L=ldap://127.0.0.1:389/; for a in $(hostname -I); do [[ $a = *:* ]] && a=[$a]; L+=" ldap://$a:389/"; done
slapd -f "$D/slapd.conf" -h "$L" || { echo "slapd failed to start (port 389 taken?)" >&2; exit 1; }
for i in $(seq 50); do
  ldapsearch -x -LLL -H ldap://127.0.0.1:389/ -b "$B" -s base dn >/dev/null 2>&1 && exit 0
  sleep 0.1
done
echo "slapd did not answer on 127.0.0.1:389" >&2; exit 1
