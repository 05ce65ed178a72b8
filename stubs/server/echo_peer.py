#!/usr/bin/env python3
"""Stand-in for a game's server on the socket layer (calrivio's CConnection and its packers):
a TCP peer that echoes each framed packet back. Python 3 standard library only.

    python3 echo_peer.py [--port N]

Prints "listening on <port>" once it accepts connections. A frame is a 2-byte little-endian
length, its low 14 bits the payload size. A frame with bit 15 set was encrypted by the client
(LZOExPacker: substitution table, then XOR with a key that rolls after each packet); the peer
decrypts it, as a server does, and sends the payload back plain. Every other frame (plain,
LZO-compressed with bit 14, continued 16383-byte chunks and their 0xBADDBADD end) goes back
as it came.
"""
import argparse
import socket
import struct
import threading

# The client's substitution table (LZOExPacker.encode_buf).
ENCODE = bytes([
     74,   4,  13, 175, 180, 207,  18, 206,  26,  55,  97,  57,  96, 149, 190,  37,
    228, 110, 252,  27, 231,  73, 230, 103, 246, 197, 203,  47,  39, 212, 104, 178,
      1,  82, 208,  70,  17,  32, 251, 157, 169,   2, 245, 143,  61, 130, 211, 255,
     11, 184, 242,  77, 142, 129,  44, 171,  95, 196,  65,  41,  64, 250, 192, 191,
     51,  16,  33,  22, 176, 113, 131, 150, 141,  43,  35,  59, 249, 193, 229, 114,
    226,  28,  38, 240, 115,  54,  99,  86,  49,  78, 107,  85,  98, 121, 198, 145,
      0,  53, 177,  42, 166,  66, 223, 235,  60,  81, 234, 151,  87, 148, 140, 128,
     52,  92, 210, 118, 164, 233, 133, 232, 187, 120, 224, 181, 173,  15, 135, 112,
    221, 174, 244, 217, 102,  84, 111, 204,  76, 119,  62, 205, 241, 117,  10, 161,
     40, 155, 154, 126,  75, 152, 153,  71, 254, 165, 247, 183, 163, 225, 159, 188,
    147,  68,  58,   8, 137,  34, 238, 185,  69, 214,   6,   9, 201, 189,  20,  12,
    182,  94, 156, 122, 101,  89, 170,  25,  91, 124,  24,  67, 146,  19,  21, 123,
    237, 213, 199,  23, 239, 134, 144, 194, 116, 100, 243, 220, 108,  56,   5,  29,
    200,  14, 236, 106,  50, 218, 215, 195, 219, 139,  36, 179,  93,  46, 186, 162,
    216,   3, 136, 125, 127, 105, 138, 253, 202,  79,  48, 158, 160, 209,  90,  83,
    222,  63, 132, 172, 248, 167,  45,  31,  30, 227,  88,  80, 109,  72,   7, 168,
])
DECODE = bytes(ENCODE.index(i) for i in range(256))


class Decrypter:
    """The client's send key, rolled the same way after each encrypted packet."""

    def __init__(self):
        self.key = 2824

    def decrypt(self, data):
        k = (self.key + 1048587) & 0xFFFFFFFF
        out = bytes(DECODE[b ^ ((k >> ((i & 3) * 8)) & 0xFF)] for i, b in enumerate(data))
        seed = len(data) & 0xFFFF
        key1 = (65535 - seed) // 8 if seed < 2048 else seed + 88
        key2 = (65535 - self.key) // 16 if self.key < 4096 else self.key + 64
        self.key = ((key1 * key2) & 0xFFFFFFFF) % 40960
        return out


def read_exact(conn, n):
    buf = b""
    while len(buf) < n:
        chunk = conn.recv(n - len(buf))
        if not chunk:
            return None
        buf += chunk
    return buf


def serve(conn):
    crypt = Decrypter()
    with conn:
        while True:
            head = read_exact(conn, 2)
            if head is None:
                return
            value = struct.unpack("<H", head)[0]
            payload = read_exact(conn, value & 0x3FFF)
            if payload is None:
                return
            if value & 0x8000:
                payload = crypt.decrypt(payload)
                head = struct.pack("<H", len(payload))
            conn.sendall(head + payload)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8801)
    args = parser.parse_args()
    listener = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("127.0.0.1", args.port))
    listener.listen(8)
    print("listening on %d" % listener.getsockname()[1], flush=True)
    while True:
        conn, _ = listener.accept()
        threading.Thread(target=serve, args=(conn,), daemon=True).start()


if __name__ == "__main__":
    main()
