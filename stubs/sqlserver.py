# Stand-in for SQL Server: speaks enough TDS to SqlClient on 127.0.0.1:1433 and runs each
# batch on SQLite, with the file named on the command line attached as schema Production.
import socket, sqlite3, struct, sys


def name(text):
    return bytes([len(text)]) + text.encode('utf-16le')


def send(c, data):
    for i in range(0, len(data), 4088):
        part = data[i:i + 4088]
        c.sendall(struct.pack('>BBHHBB', 4, i + 4088 >= len(data), len(part) + 8, 0, 1, 0) + part)


def value(v, number):
    if number:
        return b'\0' if v is None else struct.pack('<Bi', 4, v)
    if v is None:
        return b'\xff' * 8
    return struct.pack('<QI', len(v), len(v)) + v + bytes(4) if v else bytes(12)


def run(db, sql):
    cur = db.execute(sql)
    rows = cur.fetchall()
    numbers = [any(isinstance(r[i], int) for r in rows) for i in range(len(cur.description))]
    out = struct.pack('<BH', 0x81, len(numbers))
    for d, number in zip(cur.description, numbers):
        out += struct.pack('<IH', 0, 1) + (b'\x26\x04' if number else b'\xa5\xff\xff') + name(d[0])
    for r in rows:
        out += b'\xd1' + b''.join(value(v, number) for v, number in zip(r, numbers))
    print(sql, '->', len(rows), 'rows', flush=True)
    return out + struct.pack('<BHHQ', 0xFD, 0x10, 0xC1, len(rows))


def serve(c):
    f = c.makefile('rb')
    db = sqlite3.connect(':memory:')
    db.execute('attach ? as Production', (sys.argv[1],))
    while True:
        data, status = b'', 0
        while not status & 1:
            head = f.read(8)
            if len(head) < 8:
                return
            kind, status, size = struct.unpack('>BBH', head[:4])
            data += f.read(size - 8)
        if kind == 0x12:
            send(c, struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes(6) + b'\2')
        elif kind == 0x10:
            ack = b'\1\x74\0\0\4' + name('stub') + bytes(4)
            send(c, struct.pack('<BH', 0xAD, len(ack)) + ack + bytes([0xFD]) + bytes(12))
        elif kind == 1:
            send(c, run(db, data[struct.unpack('<I', data[:4])[0]:].decode('utf-16le')))


s = socket.create_server(('127.0.0.1', 1433))
while True:
    with s.accept()[0] as c:
        serve(c)
