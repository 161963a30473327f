#!/usr/bin/env python3
# Stand-in for the LED count displays (devices): for each number given, it opens a
# pseudo-terminal, links COM<n> in the current folder to it, and prints every frame the plug-in
# writes there: the bytes in hex, then what they mean. Runs until stopped.
#   usage: python3 stubs/led-panel.py 3 4
import os, select, sys, tty

COMMANDS = {1: "FULL", 2: "OPEN", 3: "CLOSED", 4: "BLANK"}


def describe(frame):
    address, instruction, characters = frame[3], frame[4], frame[6:10]
    check = 0
    for byte in frame[3:10]:
        check ^= byte
    if instruction == 6:
        shown = '"' + "".join(chr(c) if c else " " for c in characters) + '"'
    else:
        shown = COMMANDS.get(instruction, "instruction %d" % instruction)
    return "address %d: %s, check %s" % (address, shown, "ok" if check == frame[10] else "WRONG")


def main(numbers):
    panels, buffers = {}, {}
    for number in numbers:
        master, slave = os.openpty()
        tty.setraw(slave)
        link = "COM%s" % number
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(slave), link)
        panels[master] = (link, slave)  # the slave stays open, so the port outlives each close
        buffers[master] = b""
        print("%s -> %s" % (link, os.ttyname(slave)), flush=True)
    while True:
        for master in select.select(list(panels), [], [])[0]:
            data = buffers[master] + os.read(master, 1024)
            while len(data) >= 12:
                start = data.find(b"\x16\x16\x02")
                if start < 0:
                    data = data[-2:]
                    break
                if len(data) - start < 12:
                    data = data[start:]
                    break
                frame, data = data[start:start + 12], data[start + 12:]
                print("%s: %s  %s" % (panels[master][0], frame.hex(" "), describe(frame)), flush=True)
            buffers[master] = data


if __name__ == "__main__":
    if len(sys.argv) < 2:
        sys.exit("usage: led-panel.py <COM number>...")
    main(sys.argv[1:])
