#!/usr/bin/env bash
# Stand-in host for DentalXChange's SFTP server: Debian's real OpenSSH server on 127.0.0.1:22 with a
# test account, dxcuser / dxcpass, chrooted to /srv/dentalxchange, which holds the folders that
# DentalXChange.cs uses. Installs openssh-server when missing, writes its own sshd_config and host key,
# and starts sshd when it is not running. Safe to run twice. Run as root.
set -euo pipefail
user=dxcuser password=dxcpass root=/srv/dentalxchange
config=/etc/ssh/sshd_config_dentalxchange key=/etc/ssh/dentalxchange_ed25519_key pid=/run/sshd_dentalxchange.pid

if [ ! -x /usr/sbin/sshd ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssh-server > /dev/null
fi
id "$user" > /dev/null 2>&1 || useradd --no-create-home --shell /usr/sbin/nologin "$user"
echo "$user:$password" | chpasswd

# The chroot folder must belong to root; the account writes in the folders below it.
install -d -o root -g root -m 755 "$root"
for folder in TEST/toEHG toEHG Medical/toEHG/TEST TEST/fromEHG/done fromEHG/done Medical/fromEHG/TEST/done Medical/fromEHG/done; do
  mkdir -p "$root/$folder"
done
chown -R "$user" "$root/TEST" "$root/toEHG" "$root/fromEHG" "$root/Medical"

[ -f "$key" ] || ssh-keygen -q -t ed25519 -N '' -f "$key"
cat > "$config" <<CONFIG
ListenAddress 127.0.0.1
Port 22
HostKey $key
PidFile $pid
PasswordAuthentication yes
KbdInteractiveAuthentication no
UsePAM no
Subsystem sftp internal-sftp
Match User $user
    ChrootDirectory $root
    ForceCommand internal-sftp
    AllowTcpForwarding no
CONFIG

if [ -f "$pid" ] && kill -0 "$(cat "$pid")" 2> /dev/null; then
  echo "sshd for $user already runs on 127.0.0.1:22"
else
  mkdir -p /run/sshd
  /usr/sbin/sshd -f "$config"
  echo "sshd for $user started on 127.0.0.1:22, chroot $root"
fi
