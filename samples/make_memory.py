#!/usr/bin/env python3
"""Writes sample.memory: a memory image of the game client, in the format of the client stand-in
(stubs/GameClient/ClientProcess.cs), with the records in the layouts of
FFXIV_ACT_Plugin/Memory/Models (Global/* for a 64-bit client, *32 for a 32-bit one).
Edit ZONE, COMBATANTS, PARTY and CHAT below to make an image by hand;
run: python3 make_memory.py [--32] [out-file]"""
import os, struct, sys

KAI, REN, DUMMY = 0x10000001, 0x10000002, 0x40000010   # ids as in sample.messages

ZONE = 132                                              # New Gridania
# id, name, job, level, owner id, home world, BNpcName id, BNpc id, HP, max HP, MP, (x, y, z, heading)
COMBATANTS = [                                          # the first is the primary player
    (KAI, 'Kai Tama', 0x16, 90, 0, 40, 0, 0, 50000, 50000, 10000, (10.0, 5.0, 0.0, 1.57)),
    (REN, 'Ren Tama', 0x1C, 90, 0, 40, 0, 0, 45000, 45000, 10000, (12.0, 4.0, 0.0, 1.57)),
    (DUMMY, 'Striking Dummy', 0, 90, 0, 0, 541, 901, 50000, 50000, 0, (20.0, 5.0, 0.0, -1.57)),
]
PARTY = (1, 2, [KAI, REN])                              # flag (0: not in a party), size, member ids
CHAT = [                                                # seconds, event type, speaker, text
    (1714593600, 0x000A, 'Kai Tama', 'Pull in 3'),
    (1714593602, 0x000E, 'Ren Tama', 'Ready'),
]

# Field offsets per client: the combatant record, its size, the party record, the log header.
LAYOUT = {
    64: dict(name=0x30, id=0x78, bnpc=0x84, owner=0x88, pos=0xB0, heading=0xC0, bnpcname=0x2338,
             world=0x2362, hp=0x1AC, job=0x1CA, size=0x27CC, entry=0x490, entry_id=0x400,
             entry_name=0x41C, party_flag=0x7FD4, party_size=0x7FDC, party=0x7FE0, log=0x48, ptr='Q'),
    32: dict(name=0x30, id=0x74, bnpc=0x80, owner=0x84, pos=0xB0, heading=0xC0, bnpcname=0x17B0,
             world=0x17CA, hp=0x1AC, job=0x1CA, size=0x1B2C, entry=0x390, entry_id=0x308,
             entry_name=0x324, party_flag=0x63D4, party_size=0x63DC, party=0x63E0, log=0x34, ptr='I'),
}
BASE, TABLE_SLOTS = 0x00400000, 512


def image(bits):
    L = LAYOUT[bits]
    mem = bytearray()

    def alloc(size):
        address = BASE + len(mem)
        mem.extend(bytes((size + 15) // 16 * 16))
        return address

    def put(address, fmt, *values):
        struct.pack_into('<' + fmt, mem, address - BASE, *values)

    table, zone, party, log = alloc(TABLE_SLOTS * struct.calcsize(L['ptr'])), alloc(0x1C), alloc(L['party']), alloc(0x78)
    entries = [struct.pack('<IIB', seconds, event_type, 0x1F) + speaker.encode('utf-8') + b'\x1f' + text.encode('utf-8')
               for seconds, event_type, speaker, text in CHAT]
    # the chat log's arrays come before the combatant records, so that editing these does not move them
    lengths, messages = alloc(4 * len(entries)), alloc(sum(map(len, entries)))
    put(zone, 'I', ZONE)
    for i, (cid, name, job, level, owner, world, bnpcname, bnpc, hp, max_hp, mp, (x, y, z, heading)) in enumerate(COMBATANTS):
        record = alloc(L['size'])
        put(table + i * struct.calcsize(L['ptr']), L['ptr'], record)
        put(record + L['name'], '64s', name.encode('utf-8'))
        put(record + L['id'], 'I', cid)
        put(record + L['bnpc'], 'II', bnpc, owner)
        put(record + L['pos'], 'fff', x, z, y)
        put(record + L['heading'], 'f', heading)
        put(record + L['bnpcname'], 'I', bnpcname)
        put(record + L['world'] - 2, 'HH', world, world)       # current and home world
        put(record + L['hp'], 'III', hp, max_hp, mp)
        put(record + L['job'], 'BB', job, level)
    flag, size, members = PARTY
    for i, member in enumerate(members):
        put(party + i * L['entry'] + L['entry_id'], 'I', member)
        name = next((c[1] for c in COMBATANTS if c[0] == member), '')
        put(party + i * L['entry'] + L['entry_name'], '64s', name.encode('utf-8'))
    put(party + L['party_flag'], 'B', flag)
    put(party + L['party_size'], 'B', size)
    end = 0
    for i, entry in enumerate(entries):
        put(messages + end, '%ds' % len(entry), entry)
        end += len(entry)
        put(lengths + 4 * i, 'i', end)
    ptr = L['ptr'] * 6                                  # length array first/last/end, message array first/last/end
    put(log + L['log'], ptr, lengths, lengths + 4 * len(entries), lengths + 4 * len(entries), messages, messages + end, messages + end)
    return b'MEMIMAGE' + struct.pack('<iQQQQQ', bits, BASE, table, zone, party, log) + bytes(mem)


if __name__ == '__main__':
    args = sys.argv[1:]
    bits = 32 if '--32' in args else 64
    args = [a for a in args if a != '--32']
    out = args[0] if args else 'sample.memory'
    with open(out + '.new', 'wb') as f:      # replaced whole, so that a running host never reads half an image
        f.write(image(bits))
    os.replace(out + '.new', out)
