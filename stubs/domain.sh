#!/bin/bash
# Stands in for the Windows domain: the domain is this host, and its groups are /etc/group lines
# named "HOST\Group" (groupadd refuses the backslash). Adds the user running it to
# "HOST\Domain Admins" and to the default group of the settings.xml given, once each.
user=$(id -un)
group=$(sed -n 's:.*<defaultGroup>\(.*\)</defaultGroup>.*:\1:p' "$1")
for g in "Domain Admins" "$group"; do
  line="$(hostname)\\$g"
  grep -qF "$line:" /etc/group && continue
  gid=60000; while getent group $gid > /dev/null; do gid=$((gid + 1)); done
  echo "$line:x:$gid:$user" >> /etc/group
done
