#!/usr/bin/env python3
"""Stand-in for a real robot and its radio link (not the real device).

It opens a pseudo-terminal, prints the terminal's path as its first line on stdout, and then
speaks the robot's side of the serial protocol settled in src/ZigbeeCOM.cs (class ZigBeeCom):

  from the platform   "ID <n>"  "S <left> <right>"  "PLAY"  "PAUSE"  "STOP"
  to the platform     "OK <the command>" for each one, and every 0.1 s a sensor line
                      "D v1 ... v14 T<k>" (the 14 values in the sensor panel's order; k is the
                      teleport wish, 0 = none)

Each command that differs from the one before is printed on stdout as "GOT <command>" (the
platform resends its speed on every tick), so a test can see what arrived.
Options:
  --teleport-after SECONDS   send T<k> instead of T0 once this many seconds have passed since start
  --teleport K               the teleport value sent then (default 1)
Stopping the process closes the pseudo-terminal, so the device vanishes as if it were unplugged.
"""
import argparse
import os
import select
import sys
import time
import tty

# US_Front US_Left US_Right, CS_Left R G B, CS_Right R G B, Position_X Position_Y, SuperObj_Num,
# Compass, LoadedObjects
SENSORS = [40, 25, 30, 200, 180, 40, 30, 60, 220, 120, 90, 0, 270, 2]


def main():
    parser = argparse.ArgumentParser(description='Stand-in robot on a pseudo-terminal.')
    parser.add_argument('--teleport-after', type=float, default=-1)
    parser.add_argument('--teleport', type=int, default=1)
    args = parser.parse_args()

    master, slave = os.openpty()
    tty.setraw(slave)  # keeps the slave open, so the link stays up while the platform reconnects
    os.set_blocking(master, False)  # a line nobody reads is dropped, as a radio would
    print(os.ttyname(slave), flush=True)

    start = time.time()
    next_data = start
    pending = b''
    last = ''
    while True:
        readable, _, _ = select.select([master], [], [], 0.05)
        if readable:
            pending += os.read(master, 1024)
            while b'\n' in pending:
                line, pending = pending.split(b'\n', 1)
                command = line.decode('ascii', 'replace').strip()
                if command:
                    if command != last:
                        print('GOT ' + command, flush=True)
                    last = command
                    send(master, 'OK ' + command + '\n')
        now = time.time()
        if now >= next_data:
            next_data = now + 0.1
            teleport = args.teleport if 0 <= args.teleport_after <= now - start else 0
            line = 'D ' + ' '.join(str(v) for v in SENSORS) + ' T%d\n' % teleport
            send(master, line)


def send(master, line):
    try:
        os.write(master, line.encode('ascii'))
    except BlockingIOError:
        pass


if __name__ == '__main__':
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
