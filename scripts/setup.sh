# Installs the Debian packages that a new machine lacks (sourced by the test and start scripts);
# gcc and libx11-dev build the user32 stand-in (stubs/User32).
need=""
for p in mono-devel xvfb xauth gcc libx11-dev; do dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"; done
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
export MONO_IOMAP=all
