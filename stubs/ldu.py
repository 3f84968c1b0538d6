#!/usr/bin/env python3
"""Stand-in for a bus of LDU load-cell digitizers (the devices are not on these machines).

Opens a pseudo-terminal, prints the path of its terminal end and answers there as the units
would: OP<n> selects unit n ("OK", silence when no unit has that address); the selected unit
answers ID, GN/SN, GG/SG, GS, IS and GH; HW (no answer) latches every unit's net value, which
GH gives (no answer before the first HW).
Lines end CR LF; commands may end with CR, LF or both.

Usage: ldu.py [address:type ...]   (default: 1:68 2:69 7:40)
"""
import os
import pty
import random
import sys
import tty


class Unit:
    def __init__(self, address, kind):
        self.address, self.kind = address, kind
        self.gross = random.uniform(1000.0, 2000.0)
        self.tare = 100.0
        self.latched = None  # until HW

    def read(self):
        self.gross += random.uniform(-5.0, 5.0)
        return self.gross

    def net(self):
        return self.read() - self.tare

    def answer(self, command):
        if command == "ID":
            return "LDU%d:%d V1.0" % (self.address, self.kind)
        if command in ("GN", "SN"):
            return "N%.1f" % self.net()
        if command in ("GG", "SG"):
            return "G%.1f" % self.read()
        if command == "GS":
            return "S%d" % int(self.read() * 10)
        if command == "IS":
            return "S:0"
        if command == "GH" and self.latched is not None:
            return "N%.1f" % self.latched
        return None


def main(args):
    units = {}
    for arg in args or ["1:68", "2:69", "7:40"]:
        address, kind = arg.split(":")
        units[int(address)] = Unit(int(address), int(kind))
    master, slave = pty.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    selected = None
    line = b""
    while True:
        data = os.read(master, 1024)
        if not data:
            break
        for byte in data:
            if byte not in (0x0D, 0x0A):
                line += bytes([byte])
                continue
            command, line = line.decode("ascii", "replace").strip().upper(), b""
            if command.startswith("OP") and command[2:].isdigit():
                selected = units.get(int(command[2:]))
                answer = "OK" if selected else None
            elif command == "HW":
                for unit in units.values():
                    unit.latched = unit.net()
                answer = None
            else:
                answer = selected.answer(command) if selected and command else None
            if answer is not None:
                os.write(master, (answer + "\r\n").encode("ascii"))


if __name__ == "__main__":
    try:
        main(sys.argv[1:])
    except KeyboardInterrupt:
        pass
