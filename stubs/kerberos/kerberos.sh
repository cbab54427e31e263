#!/bin/bash
# Stands in for Windows sign-in (Active Directory's Kerberos) on this machine: a Kerberos realm named
# after this host (upper-cased), its KDC on 127.0.0.1:10088, the user `id -un` signed in with a ticket,
# and the SPNs MSSQLSvc/HOST[:PORT] that SqlClient asks for with Integrated Security=True.
# Usage: eval "$(bash kerberos.sh DATADIR [SQLPORT...])"  -- (re)creates DATADIR, SQL ports 1433 by
# default; prints the export lines of KRB5_CONFIG and KRB5CCNAME; stop: kill $(cat DATADIR/krb5kdc.pid)
# Needs: krb5-kdc krb5-admin-server krb5-user
set -e
D=$(realpath -m "${1:?usage: kerberos.sh DATADIR [SQLPORT...]}"); shift
P=("${@:-1433}"); H=$(hostname); R=${H^^}; U=$(id -un)
k=$(cat "$D/krb5kdc.pid" 2>/dev/null) && [ "$(cat /proc/$k/comm 2>/dev/null)" = krb5kdc ] && kill $k && sleep 0.5
rm -rf "$D"; mkdir -p "$D"
export KRB5_CONFIG=$D/krb5.conf KRB5_KDC_PROFILE=$D/kdc.conf KRB5CCNAME=FILE:$D/ccache
cat >"$KRB5_CONFIG" <<C
[libdefaults]
default_realm = $R
dns_lookup_kdc = false
dns_lookup_realm = false
dns_canonicalize_hostname = false
rdns = false
forwardable = true
[realms]
$R = {
kdc = 127.0.0.1:10088
}
C
cat >"$KRB5_KDC_PROFILE" <<C
[kdcdefaults]
kdc_listen = 127.0.0.1:10088
kdc_tcp_listen = 127.0.0.1:10088
[realms]
$R = {
database_name = $D/principal
key_stash_file = $D/stash
}
[logging]
kdc = FILE:$D/kdc.log
C
kdb5_util create -s -r "$R" -P "$(head -c 32 /dev/urandom | base64)" >"$D/setup.log" 2>&1
{ echo "addprinc -randkey $U"; echo "ktadd -k $D/user.keytab $U"
  for h in $(printf '%s\n' localhost $H $(hostname -f) 127.0.0.1 $(hostname -I) | sort -u); do
    for s in "" "${P[@]/#/:}"; do echo "addprinc -randkey MSSQLSvc/$h$s"; done
  done; } | kadmin.local >>"$D/setup.log" 2>&1
krb5kdc -P "$D/krb5kdc.pid"
for i in $(seq 50); do
  kinit -k -t "$D/user.keytab" "$U" 2>/dev/null && break
  [ $i = 50 ] && { echo "kinit failed: see $D/kdc.log" >&2; exit 1; }; sleep 0.1
done
echo "export KRB5_CONFIG=$KRB5_CONFIG KRB5CCNAME=$KRB5CCNAME"
