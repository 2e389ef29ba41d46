#!/usr/bin/env python3
"""Writes sample.messages: a short fight recorded in the layouts of the capture stand-in
(stubs/Machina/Headers.cs, packed without padding, little-endian), in the file format its monitor
reads (stubs/Machina/FFXIVNetworkMonitor.cs): per message int32 length, int32 time in ms from the
start, then the message. Edit FIGHT below to make messages by hand; run: python3 make_sample.py"""
import struct, sys

OP = dict(Ability1=0x0101, Ability8=0x0108, ActorCast=0x0201, ActorControl=0x0301,
          ActorControlTarget=0x0303, StatusEffectList=0x0501, EffectResult=0x0601,
          UpdateHpMpTp=0x0701, Waymark=0x0901)
KAI, REN, DUMMY = 0x10000001, 0x10000002, 0x40000010   # ids as in sample.memory


def header(actor, opcode):
    return struct.pack('<IHH', actor, OP[opcode], 0)


def entry(type, value, param0=0, param1=0, param2=0, flags1=0, flags2=0):
    """One effect entry: type 3 damage, 4 heal; param0 0x20 critical, 0x40 direct hit."""
    return type | param0 << 8 | param1 << 16 | param2 << 24 | flags1 << 32 | flags2 << 40 | value << 48


def ability(source, action, sequence, targets, slots=1):
    """targets: list of (target id, [effect entries]); slots 1 is Ability1, 8 is Ability8."""
    effects, ids = [0] * (8 * slots), [0] * slots
    for i, (target, entries) in enumerate(targets):
        ids[i] = target
        effects[i * 8:i * 8 + len(entries)] = entries
    return (header(source, 'Ability1' if slots == 1 else 'Ability8') + struct.pack('<IIB', action, sequence, len(targets))
            + struct.pack('<%dQ' % len(effects), *effects) + struct.pack('<%dQ' % slots, *ids))


def cast(source, action, target, seconds):
    return header(source, 'ActorCast') + struct.pack('<IfI', action, seconds, target)


def control(actor, category, p1=0, p2=0, p3=0, p4=0):
    """category 1541 DoT tick (p1 status, p2 amount, p3 source), 1540 HoT tick, 6 death
    (p1 killer), 15 cancelled cast (p3 action, p4 1 interrupted)."""
    return header(actor, 'ActorControl') + struct.pack('<HHIIIII', category, 0, p1, p2, p3, p4, 0)


def status_list(actor, job, level, hp, max_hp, statuses):
    """statuses: list of (status id, duration, source id)."""
    rows = [struct.pack('<HHfI', s, 0, d, a) for s, d, a in statuses] + [bytes(12)] * (30 - len(statuses))
    return header(actor, 'StatusEffectList') + struct.pack('<BBBBIIHHBII', job, level, 0, 0, hp, max_hp, 10000, 10000, 0, 0, 0) + b''.join(rows)


def effect_result(actor, sequence, hp, max_hp):
    return header(actor, 'EffectResult') + struct.pack('<IIIHBBBH', sequence, hp, max_hp, 10000, 0, 0, 0, 0) + bytes(64)


def update_hp(actor, hp, mp):
    return header(actor, 'UpdateHpMpTp') + struct.pack('<IH', hp, mp)


FIGHT = [
    (0, cast(REN, 0x45C8, DUMMY, 1.5)),                                            # Bio
    (1500, ability(REN, 0x45C8, 1, [(DUMMY, [entry(3, 300)])])),
    (2000, ability(KAI, 0x4B, 2, [(DUMMY, [entry(3, 2500, param0=0x20)])])),       # True Thrust, critical
    (3000, ability(KAI, 0x4E, 3, [(DUMMY, [entry(3, 1800, param0=0x40)])], slots=8)),  # Vorpal Thrust, direct hit
    (4500, control(DUMMY, 1541, 0xB3, 450, REN)),                                  # Bio tick
    (5000, status_list(DUMMY, 0, 90, 40000, 50000, [(0xB3, 27.0, REN)])),
    (5500, effect_result(DUMMY, 3, 39550, 50000)),
    (6000, update_hp(DUMMY, 39550, 10000)),
    (7500, control(DUMMY, 1541, 0xB3, 460, REN)),                                  # Bio tick
    (8000, cast(KAI, 0x4E, DUMMY, 2.5)),
    (9000, control(KAI, 15, 0, 0, 0x4E, 1)),                                       # cast interrupted
    (10000, ability(KAI, 0x4B, 4, [(DUMMY, [entry(3, 2600)])])),
    (10100, control(DUMMY, 6, KAI)),                                               # the dummy dies
]

if __name__ == '__main__':
    with open(sys.argv[1] if len(sys.argv) > 1 else 'sample.messages', 'wb') as f:
        for time, message in FIGHT:
            f.write(struct.pack('<ii', len(message), time) + message)
