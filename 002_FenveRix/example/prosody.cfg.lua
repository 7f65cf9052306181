-- Prosody config for the chat example and the tests: one local host on 127.0.0.1:5222, open registration, no TLS, no s2s, no http.
local data = ENV_FENVERIX_PROSODY_DATA or "/tmp/fenverix-prosody"
data_path = data
pidfile = data .. "/prosody.pid"
certificates = data -- holds no certificate, so STARTTLS is not offered
run_as_root = true
log = { info = "*console" }

c2s_interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
allow_registration = true

modules_enabled = { "roster", "saslauth", "presence", "register", "posix" }
modules_disabled = { "s2s" }

VirtualHost "localhost"
