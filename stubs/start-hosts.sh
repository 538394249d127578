#!/usr/bin/env bash
# Starts the hosts that the service and its tests use, all on this machine: RabbitMQ, an SMTP server on port 2525
# that keeps each mail in the Maildir /tmp/notifications-mail, and the Teams and Jira stand-in on port 8085.
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
rabbitmqctl -q status >/dev/null 2>&1 || rabbitmq-server -detached
for attempt in $(seq 30); do rabbitmqctl -q await_startup >/dev/null 2>&1 && break; sleep 2; done
pgrep -f "aiosmtpd -n" >/dev/null || setsid -f /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox /tmp/notifications-mail >/tmp/smtp.log 2>&1 < /dev/null
pgrep -f standin_server.py >/dev/null || setsid -f /usr/bin/python3 "$stubs/standin_server.py" 8085 >/tmp/standin.log 2>&1 < /dev/null
sleep 1
