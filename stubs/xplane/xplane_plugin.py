#!/usr/bin/env python3
"""Stand-in for X-Plane 11 running the fenviRex X-Plane plug-in (what FenviRexXPlane talks to).

A TCP server on 127.0.0.1:15560 speaking the plug-in's frame protocol exactly as XPBridge,
PluginMessageReader and XPMessage (FenviRexXPlane/src) read and write it:

    u16 0xBA3E | u32 msgID | u16 type | u32 payloadLen | payload | u16 0xABD1   (little-endian)

Strings to the bridge are "i32 length, bytes, NUL"; strings from the bridge are UTF-8 + NUL.

On every connection it sends SimInfo (X-Plane 11.55, plug-in 2.3.0, type fenviRex), AircraftInfo
(a Boeing 737-800 with passenger/cargo/pax-count stations and three fuel tanks) and a position,
all in one write, then a 360-byte PositionData frame once a second. The aircraft flies KJFK-KBOS:
at the gate, pushback, engine start, taxi, take-off, climb, cruise, descent, landing, taxi in,
parking and engine shutdown. The flight clock starts with the first connection and runs at the
sim rate (--speed, time compression; changed by the bridge's SetSimulatorRate, 0 = pause).

Everything the bridge sends is applied to the simulated aircraft (radios, transponder, doors,
pause/sim rate, parking brake, crash detection, time, payload and fuel, sim messages, sounds,
save/restore of the flight) and printed, one line per message. Messages the bridge waits for
(ExitStatus, SaveFlight, RestoreFlight, RadioFrequency, SetSimulatorRate) are ACKed with their id;
a message that cannot be applied (bad frequency, unknown saved flight) is not.

While it runs it announces an X-Plane window (class and title "X-System") to the user32 stand-in
(stubs/native/user32.c): the file D/windows/<pid> holding "X-System\\nX-System\\n", where
D = $USER32_DIR, else $XDG_RUNTIME_DIR/user32, else ${TMPDIR:-/tmp}/user32-<uid>. It is removed
on exit. So XPBridge.Running (FindWindow("X-System", null)) is true under the stand-ins.

Usage: xplane_plugin.py [--port 15560] [--speed 4] [--gate 120] [--verbose]
"""

import argparse
import copy
import datetime
import math
import os
import signal
import socket
import struct
import threading
import time

# ---- protocol ------------------------------------------------------------------------------

HEADER = 0xBA3E
FOOTER = 0xABD1
HEADER_SIZE = 12
FOOTER_SIZE = 2

CONNECTION, ACK, AIRCRAFT_INFO, POSITION_DATA, SAVE_FLIGHT, RESTORE_FLIGHT, SET_SIM_RATE, \
    SET_PARKING_BRAKE, SET_CRASH_DETECT, WEIGHT_STATIONS, EXIT_STATUS, RADIO_FREQUENCY, \
    FLIGHT_PHASE, TRANSPONDER, SET_TIME, PLAY_SOUND, SIM_MESSAGE, SIM_INFO = range(0x12)

MSG_NAMES = ["Connection", "ACK", "AircraftInfo", "PositionData", "SaveFlight", "RestoreFlight",
             "SetSimulatorRate", "SetParkingBrake", "SetCrashDetect", "WeightStations",
             "ExitStatus", "RadioFrequency", "FlightPhase", "Transponder", "SetTime", "PlaySound",
             "SimMessage", "SimInfo"]

# enums as FenviRexCommon/src/Enums.cs and FenviRexXPlane's XPMessage.cs define them
RADIO_NAMES = ["NAV1", "NAV2", "COM1", "COM2", "ADF1", "XPDR"]          # RadioType
NAV1, NAV2, COM1, COM2, ADF1, XPDR = range(6)
PAYLOAD_FUEL, PAYLOAD_WEIGHT, PAYLOAD_PAXCOUNT = range(3)                # PayloadOperation
PT_PASSENGER, PT_CARGO, PT_CREW, PT_GALLEY, PT_PAXCOUNT = range(5)      # PayloadType
TX_NAMES = ["Standby", "OnPower", "ModeC", "TA", "TARA", "Ident"]       # TransponderState
TX_STANDBY, TX_ONPOWER, TX_MODEC, TX_TA, TX_TARA, TX_IDENT = range(6)
ENGINE_JET = 1                                                          # EngineType.Jet
PLATFORM_LINUX = 3                                                      # PlatformType.Linux
PLUGIN_FENVIREX = 1                                                     # PluginType.fenviRex
SDK_737 = 3                     # index into XPMessage._xpSDK (AircraftSDK._737)
CAPABILITIES = 1 | 2 | 512 | 1024 | 2048    # Autopilot, Crash, Slewing, Throttle, Transponder
ALL_EXITS = 255                 # AircraftExit.All
DOORS = 10

XP_VERSION = (11, 55, 0)
PLUGIN_VERSION = (2, 3, 0)
XPLM_VERSION = 301


def frame(msg_id, msg_type, payload):
    return struct.pack("<HIHI", HEADER, msg_id, msg_type, len(payload)) + payload + \
        struct.pack("<H", FOOTER)


def pstr(s):
    """A string as the bridge reads it: i32 length, one byte per char, NUL."""
    b = s.encode("latin-1", "replace")
    return struct.pack("<i", len(b)) + b + b"\0"


class Reader:
    """Reads the payload of a bridge message."""

    def __init__(self, payload):
        self.data = payload
        self.ofs = 0

    def take(self, fmt):
        size = struct.calcsize(fmt)
        if self.ofs + size > len(self.data):
            raise ValueError("message too short (%d+%d > %d)" % (self.ofs, size, len(self.data)))
        v = struct.unpack_from(fmt, self.data, self.ofs)
        self.ofs += size
        return v[0] if len(v) == 1 else v

    def cstr(self):
        end = self.data.find(b"\0", self.ofs)
        if end < 0:
            raise ValueError("string without NUL")
        s = self.data[self.ofs:end].decode("utf-8", "replace")
        self.ofs = end + 1
        return s

    @property
    def left(self):
        return len(self.data) - self.ofs


# ---- geography -----------------------------------------------------------------------------

EARTH_NM = 3440.065


def gc_dist(p1, p2):
    la1, lo1, la2, lo2 = map(math.radians, (p1[0], p1[1], p2[0], p2[1]))
    a = math.sin((la2 - la1) / 2) ** 2 + math.cos(la1) * math.cos(la2) * math.sin((lo2 - lo1) / 2) ** 2
    return 2 * EARTH_NM * math.asin(min(1.0, math.sqrt(a)))


def gc_bearing(p1, p2):
    la1, lo1, la2, lo2 = map(math.radians, (p1[0], p1[1], p2[0], p2[1]))
    y = math.sin(lo2 - lo1) * math.cos(la2)
    x = math.cos(la1) * math.sin(la2) - math.sin(la1) * math.cos(la2) * math.cos(lo2 - lo1)
    return math.degrees(math.atan2(y, x)) % 360


def gc_dest(p, brg, dist):
    la1, lo1 = math.radians(p[0]), math.radians(p[1])
    d, b = dist / EARTH_NM, math.radians(brg)
    la2 = math.asin(math.sin(la1) * math.cos(d) + math.cos(la1) * math.sin(d) * math.cos(b))
    lo2 = lo1 + math.atan2(math.sin(b) * math.sin(d) * math.cos(la1), math.cos(d) - math.sin(la1) * math.sin(la2))
    return (math.degrees(la2), (math.degrees(lo2) + 540) % 360 - 180)


class Path:
    """A polyline of great-circle legs; at(s) gives the point and track s nm along it."""

    def __init__(self, points):
        self.points = list(points)
        self.cum = [0.0]
        for a, b in zip(self.points, self.points[1:]):
            self.cum.append(self.cum[-1] + gc_dist(a, b))

    @property
    def length(self):
        return self.cum[-1]

    def at(self, s):
        s = max(0.0, min(s, self.length))
        i = 0
        while i < len(self.points) - 2 and s > self.cum[i + 1]:
            i += 1
        a, b = self.points[i], self.points[i + 1]
        brg = gc_bearing(a, b)
        p = gc_dest(a, brg, s - self.cum[i])
        track = gc_bearing(p, b) if self.cum[i + 1] - s > 1e-4 else brg
        return p[0], p[1], track


MAG_VAR = -13.5                  # magnetic variation (west), magnetic = true - variation

JFK_ELEV, BOS_ELEV = 13, 20
JFK_GATE = (40.64440, -73.78230)             # Terminal 4, nose towards the terminal (300 true)
JFK_GATE_HDG = 300.0
JFK_PUSHED = gc_dest(JFK_GATE, JFK_GATE_HDG + 180, 0.035)
JFK_04L = (40.62220, -73.78580)              # runway 04L threshold, 031 true, 12079 ft
JFK_04L_HDG = 31.0
JFK_TAXI = [JFK_PUSHED, (40.64180, -73.78420), (40.63000, -73.79000), (40.62350, -73.78850), JFK_04L]

BOS_04R = (42.34700, -71.01250)              # runway 04R threshold, 035 true, 7861 ft
BOS_04R_HDG = 35.0
BOS_TAXI_TO = [(42.35600, -71.01300), (42.36100, -71.01600), (42.36350, -71.01950)]   # to Terminal B
BOS_GATE_HDG = 270.0

DEPARTURE = gc_dest(JFK_04L, JFK_04L_HDG, 8.0)
FAF = gc_dest(BOS_04R, BOS_04R_HDG + 180, 10.0)
ROUTE = Path([JFK_04L, DEPARTURE, FAF, BOS_04R, gc_dest(BOS_04R, BOS_04R_HDG, 1.3)])
BOS_TDZ = ROUTE.cum[3] + 0.16                # touchdown zone, 1000 ft past the threshold
CRUISE_ALT = 24000
GLIDE_FT_PER_NM = 318.0                      # 3 degree path

# ---- the aircraft --------------------------------------------------------------------------

OEW = 91300.0
MGW = 174200
PAX_WEIGHT = 190.0

GATE, PUSHBACK, ENGINE_START, TAXI_OUT, TAKEOFF, CLIMB, CRUISE, DESCENT, APPROACH, ROLLOUT, \
    TAXI_IN, PARKED, SHUTDOWN, DONE = range(14)
PHASE_NAMES = ["at the gate", "pushback", "engine start", "taxi out", "take-off", "climb",
               "cruise", "descent", "approach", "landing roll", "taxi in", "parked",
               "engine shutdown", "engines off"]


def approach(v, target, rate, dt):
    if v < target:
        return min(target, v + rate * dt)
    return max(target, v - rate * dt)


def isa_temp_k(alt):
    return 288.15 - 0.0019812 * min(alt, 36089)


class World:
    """The simulated X-Plane and aircraft. All access under self.lock."""

    def __init__(self, speed, gate_time):
        self.lock = threading.RLock()
        self.saved = {}
        self.reload_count = 1
        self.carry = 0.0
        s = self.state = {}
        s["started"] = False
        s["paused"] = False
        s["rate"] = speed
        s["clock"] = datetime.datetime.now(datetime.timezone.utc).replace(microsecond=0, tzinfo=None)
        s["phase"], s["phase_t"], s["gate_time"] = GATE, 0.0, gate_time
        s["lat"], s["lon"] = JFK_GATE
        s["alt"], s["ground"] = float(JFK_ELEV), float(JFK_ELEV)
        s["hdg"], s["track"], s["bank"], s["pitch"] = JFK_GATE_HDG, JFK_GATE_HDG, 0.0, 0.0
        s["ias"], s["gs"], s["vs"] = 0.0, 0.0, 0.0
        s["s"], s["path"] = 0.0, None
        s["on_ground"], s["touchdown_latch"], s["td_vs"], s["td_g"] = True, False, 0, 0.0
        s["gear"], s["flaps"], s["spoilers"], s["reverse"] = True, 0.0, False, False
        s["brake"], s["brake_held"], s["crash_detect"] = True, 0.0, True
        s["n1"], s["n2"], s["throttle"], s["ff"] = [0.0, 0.0], [0.0, 0.0], [0.0, 0.0], [0.0, 0.0]
        s["running"] = False
        s["doors"] = 1                                       # main door open at the gate
        s["radios"] = {NAV1: 11090, NAV2: 11590, COM1: 12190, COM2: 12280, ADF1: 350}
        s["courses"] = {NAV1: 31, NAV2: 0}
        s["xpdr_code"], s["xpdr_state"], s["ident_until"] = 2000, TX_STANDBY, 0.0
        s["sim_t"] = 0.0
        s["ap"] = dict(hdg=False, nav=False, gps=False, apr=False, alt=False, lnav=False,
                       ias=False, mch=False, vnav=False, flch=False)
        s["stations"] = [["Passengers", PT_PASSENGER, 35910.0, 142 * PAX_WEIGHT],
                         ["Forward Cargo", PT_CARGO, 8500.0, 2400.0],
                         ["Aft Cargo", PT_CARGO, 11000.0, 3100.0],
                         ["Passenger Count", PT_PAXCOUNT, 189.0, 142.0]]
        # index, amount, max (lbs), x, y, z (m); x < 0 is the left wing
        s["tanks"] = [[0, 5500.0, 8630.0, -5.0, 0.0, 1.0],
                      [1, 3000.0, 28800.0, 0.0, 0.0, 0.0],
                      [2, 5500.0, 8630.0, 5.0, 0.0, 1.0]]

    # -- weights
    def payload(self):
        return sum(st[3] for st in self.state["stations"] if st[1] in (PT_PASSENGER, PT_CARGO, PT_CREW, PT_GALLEY))

    def fuel(self):
        return sum(t[1] for t in self.state["tanks"])

    def zfw(self):
        return OEW + self.payload()

    # -- the flight
    def start(self):
        with self.lock:
            if not self.state["started"]:
                self.state["started"] = True
                log("flight clock started: %s, %s" % (PHASE_NAMES[self.state["phase"]], self.state["clock"]))

    def tick(self, wall_dt):
        with self.lock:
            s = self.state
            if s["paused"] or not s["started"]:
                return
            # whole simulated seconds; the remainder is carried to the next tick
            self.carry += wall_dt * s["rate"]
            while self.carry >= 1.0:
                self.step(1.0)
                self.carry -= 1.0

    def set_phase(self, phase):
        s = self.state
        s["phase"], s["phase_t"] = phase, 0.0
        log("phase: %s (%s)" % (PHASE_NAMES[phase], self.where()))

    def where(self):
        s = self.state
        return "%.4f %.4f, %d ft, %d kts" % (s["lat"], s["lon"], s["alt"], s["gs"])

    def step(self, dt):
        s = self.state
        s["sim_t"] += dt
        s["phase_t"] += dt
        s["clock"] += datetime.timedelta(seconds=dt)
        ph = s["phase"]
        agl = s["alt"] - s["ground"]
        eng_target = None                        # (n1, n2, throttle, ff) the engines settle to
        idle = (21.0, 62.0, 0.0, 600.0)

        if ph == GATE:
            if s["phase_t"] >= s["gate_time"]:
                s["doors"] = 0                   # the crew closes the doors for departure
                s["brake"] = False
                s["path"], s["s"] = [JFK_GATE, JFK_PUSHED], 0.0
                self.set_phase(PUSHBACK)
        elif ph == PUSHBACK:
            push = Path(s["path"])
            if not self.held(dt):
                s["gs"] = approach(s["gs"], 3.0, 1.0, dt)
            s["s"] = min(push.length, s["s"] + s["gs"] * dt / 3600)
            s["lat"], s["lon"], trk = push.at(s["s"])
            s["track"], s["hdg"] = trk, JFK_GATE_HDG
            if s["s"] >= push.length:
                s["gs"], s["brake"] = 0.0, True
                self.set_phase(ENGINE_START)
        elif ph == ENGINE_START:
            s["n2"] = [min(62.0, n + 1.6 * dt) for n in s["n2"]]
            s["n1"] = [min(21.0, n + 0.55 * dt) for n in s["n1"]]
            s["ff"] = [min(600.0, f + 15 * dt) for f in s["ff"]]
            s["running"] = min(s["n2"]) > 50
            if s["phase_t"] >= 50:
                s["running"], s["brake"], s["flaps"] = True, False, 0.375
                s["path"], s["s"] = JFK_TAXI, 0.0
                self.set_phase(TAXI_OUT)
        elif ph == TAXI_OUT:
            eng_target = idle
            taxi = Path(s["path"])
            near_end = taxi.length - s["s"] < 0.05
            if not self.held(dt):
                s["gs"] = approach(s["gs"], 8.0 if near_end else 16.0, 2.0, dt)
            s["s"] = min(taxi.length, s["s"] + s["gs"] * dt / 3600)
            s["lat"], s["lon"], s["track"] = taxi.at(s["s"])
            s["hdg"] = approach_angle(s["hdg"], s["track"], 20.0, dt)
            s["ias"] = max(0.0, s["gs"] + self.headwind()) if s["gs"] > 0 else 0.0
            if s["s"] >= taxi.length:
                s["s"], s["path"] = 0.0, None
                if s["xpdr_state"] == TX_STANDBY:
                    s["xpdr_state"] = TX_TARA
                self.set_phase(TAKEOFF)
        elif ph == TAKEOFF:
            eng_target = (94.0, 98.0, 0.95, 6500.0)
            s["hdg"] = approach_angle(s["hdg"], JFK_04L_HDG, 5.0, dt)
            s["ias"] = min(200.0, s["ias"] + 4.0 * dt) if s["phase_t"] > 5 else s["ias"]
            if s["ias"] >= 152:
                s["on_ground"] = False
                s["vs"], s["pitch"] = 1500.0, 12.0
                self.set_phase(CLIMB)
        elif ph in (CLIMB, CRUISE):
            ias = 165.0 if agl < 3000 else (250.0 if s["alt"] < 10000 else 290.0)
            s["ias"] = approach(s["ias"], ias, 1.5, dt)
            if ph == CLIMB:
                eng_target = (94.0, 98.0, 0.95, 6500.0) if agl < 1500 else \
                    (90.0, 96.0, 0.88, 4800.0 - s["alt"] * 0.08)
                vs = 2000.0 if agl < 1000 else (2500.0 if s["alt"] < 10000 else 1800.0)
                s["vs"] = approach(s["vs"], vs, 300.0, dt)
                s["alt"] = min(float(CRUISE_ALT), s["alt"] + s["vs"] * dt / 60)
                s["pitch"] = approach(s["pitch"], 12.0 if agl < 3000 else 8.0, 1.0, dt)
                if agl > 300:
                    s["gear"] = False
                if agl > 3000:
                    s["flaps"] = approach(s["flaps"], 0.0, 0.05, dt)
                if agl > 1000:
                    s["ap"].update(lnav=True, alt=False)
                    s["ap"]["vnav"] = True
                if s["alt"] >= CRUISE_ALT:
                    s["vs"] = 0.0
                    s["ap"].update(alt=True, mch=True, vnav=True)
                    self.set_phase(CRUISE)
            else:
                eng_target = (82.0, 92.0, 0.72, 2500.0)
                s["pitch"] = approach(s["pitch"], 2.5, 1.0, dt)
            if self.to_tdz() <= (s["alt"] - BOS_ELEV) / GLIDE_FT_PER_NM:
                s["ap"].update(alt=False, mch=False)
                self.set_phase(DESCENT)
        elif ph in (DESCENT, APPROACH):
            remaining = self.to_tdz()
            if ph == DESCENT:
                eng_target = (32.0, 70.0, 0.05, 900.0)
                ias = 250.0 if s["alt"] < 11000 else 290.0
                if remaining < 30:
                    ias = 210.0
                s["pitch"] = approach(s["pitch"], -1.0, 1.0, dt)
                if agl < 3000 or remaining < 12:
                    s["ap"].update(apr=True, lnav=False, vnav=False)
                    self.set_phase(APPROACH)
            else:
                eng_target = (55.0, 82.0, 0.45, 1500.0)
                ias = 180.0 if remaining > 6 else 145.0
                s["flaps"] = approach(s["flaps"], 0.625 if remaining > 6 else 0.875, 0.05, dt)
                s["pitch"] = approach(s["pitch"], 3.0, 1.0, dt)
                if agl < 2000:
                    s["gear"] = True
                if agl < 500:
                    s["ap"].update(apr=False)
            s["ias"] = approach(s["ias"], ias, 1.5, dt)
            old = s["alt"]
            if agl > 50:
                target = BOS_ELEV + max(0.0, remaining) * GLIDE_FT_PER_NM
                s["alt"] = max(s["ground"], min(s["alt"], target))
                s["vs"] = (s["alt"] - old) * 60 / dt
            else:                                    # flare
                s["vs"] = approach(s["vs"], -180.0, 300.0, dt)
                s["alt"] = max(s["ground"], s["alt"] + s["vs"] * dt / 60)
                if s["alt"] <= s["ground"]:
                    s["on_ground"], s["touchdown_latch"] = True, True
                    s["td_vs"], s["td_g"] = int(round(s["vs"])), 1.18
                    s["vs"], s["spoilers"], s["reverse"] = 0.0, True, True
                    s["ap"] = {k: False for k in s["ap"]}
                    self.set_phase(ROLLOUT)
        elif ph == ROLLOUT:
            eng_target = (70.0, 88.0, 0.0, 3000.0) if s["reverse"] else idle
            s["gs"] = max(0.0, s["gs"] - 4.5 * dt)
            s["ias"] = max(0.0, s["gs"] + self.headwind())
            s["pitch"] = approach(s["pitch"], 0.0, 2.0, dt)
            if s["gs"] < 60:
                s["reverse"] = False
            if s["gs"] <= 20:
                s["spoilers"], s["flaps"] = False, 0.0
                if s["xpdr_state"] != TX_STANDBY:
                    s["xpdr_state"] = TX_STANDBY
                s["path"], s["s"] = [(s["lat"], s["lon"])] + BOS_TAXI_TO, 0.0
                self.set_phase(TAXI_IN)
        elif ph == TAXI_IN:
            eng_target = idle
            taxi = Path(s["path"])
            near_end = taxi.length - s["s"] < 0.05
            if not self.held(dt):
                s["gs"] = approach(s["gs"], 6.0 if near_end else 16.0, 2.0, dt)
            s["s"] = min(taxi.length, s["s"] + s["gs"] * dt / 3600)
            s["lat"], s["lon"], s["track"] = taxi.at(s["s"])
            s["hdg"] = approach_angle(s["hdg"], s["track"], 20.0, dt)
            s["ias"] = max(0.0, s["gs"] + self.headwind()) if s["gs"] > 0 else 0.0
            if s["s"] >= taxi.length:
                s["gs"] = s["ias"] = 0.0
                s["brake"] = True
                self.set_phase(PARKED)
        elif ph == PARKED:
            eng_target = idle
            s["hdg"] = approach_angle(s["hdg"], BOS_GATE_HDG, 10.0, dt)
            if s["phase_t"] >= 30:
                self.set_phase(SHUTDOWN)
        elif ph == SHUTDOWN:
            s["n1"] = [max(0.0, n - 0.8 * dt) for n in s["n1"]]
            s["n2"] = [max(0.0, n - 2.0 * dt) for n in s["n2"]]
            s["ff"] = [0.0, 0.0]
            s["throttle"] = [0.0, 0.0]
            s["running"] = False
            if s["phase_t"] >= 30:
                s["n1"], s["n2"] = [0.0, 0.0], [0.0, 0.0]
                s["doors"] |= 1                   # main door open for the passengers
                self.set_phase(DONE)

        if eng_target is not None:
            n1, n2, thr, ff = eng_target
            s["n1"] = [approach(v, n1, 5.0, dt) for v in s["n1"]]
            s["n2"] = [approach(v, n2, 4.0, dt) for v in s["n2"]]
            s["throttle"] = [approach(v, thr, 0.2, dt) for v in s["throttle"]]
            s["ff"] = [approach(v, max(0.0, ff), 800.0, dt) for v in s["ff"]]

        # speeds and position along the route while rolling for take-off, airborne and landing
        if ph in (TAKEOFF, CLIMB, CRUISE, DESCENT, APPROACH, ROLLOUT):
            if ph not in (ROLLOUT,):
                s["gs"] = max(0.0, self.tas() - self.headwind())
                if ph == TAKEOFF:
                    s["gs"] = max(0.0, s["ias"] - self.headwind()) if s["ias"] > 0 else 0.0
            s["s"] = min(ROUTE.length, s["s"] + s["gs"] * dt / 3600)
            s["lat"], s["lon"], trk = ROUTE.at(s["s"])
            old_hdg = s["hdg"]
            s["track"] = trk
            if ph != TAKEOFF:
                s["hdg"] = approach_angle(s["hdg"], trk, 3.0 if not s["on_ground"] else 10.0, dt)
            turn = angle_diff(s["hdg"], old_hdg) / dt
            s["bank"] = approach(s["bank"], max(-25.0, min(25.0, turn * 8.0)), 5.0, dt) if not s["on_ground"] else 0.0
            frac = min(1.0, s["s"] / ROUTE.cum[3])
            s["ground"] = JFK_ELEV + (BOS_ELEV - JFK_ELEV) * frac if not s["on_ground"] else s["ground"]
            if ph == ROLLOUT:
                s["ground"] = BOS_ELEV
                s["alt"] = float(BOS_ELEV)
        elif ph in (GATE, PARKED, SHUTDOWN, DONE, ENGINE_START):
            s["gs"] = 0.0
            s["ias"] = 0.0
        if ph not in (ROLLOUT, TAKEOFF) and s["on_ground"]:
            s["vs"] = 0.0

        # fuel burn: centre tank first, then the wings evenly
        burn = sum(s["ff"]) * dt / 3600
        tanks = s["tanks"]
        centre = [t for t in tanks if -0.1 <= t[3] <= 0.1 and t[1] > 0]
        wings = [t for t in tanks if (t[3] < -0.1 or t[3] > 0.1) and t[1] > 0]
        for group in (centre, wings):
            if burn <= 0 or not group:
                continue
            share = burn / len(group)
            for t in group:
                used = min(t[1], share)
                t[1] -= used
                burn -= used
        if self.fuel() <= 0 and s["running"]:
            s["running"] = False
            log("fuel exhausted, engines flamed out")

    def held(self, dt):
        """The parking brake holds the aircraft on the ground; the pilot lets it off after 10 s."""
        s = self.state
        if not s["brake"]:
            s["brake_held"] = 0.0
            return False
        s["gs"] = 0.0
        s["brake_held"] += dt
        if s["brake_held"] >= 10:
            s["brake"], s["brake_held"] = False, 0.0
            log("pilot releases the parking brake")
        return True

    def to_tdz(self):
        return BOS_TDZ - self.state["s"]

    def wind(self):
        """(from direction, knots) at the current altitude."""
        f = min(1.0, max(0.0, self.state["alt"] / CRUISE_ALT))
        d = 20.0 + (-90.0) * f
        return d % 360, 8.0 + 27.0 * f

    def headwind(self):
        d, v = self.wind()
        return v * math.cos(math.radians(d - self.state["track"]))

    def tas(self):
        s = self.state
        t = isa_temp_k(s["alt"])
        p = (1 - 6.8756e-6 * min(s["alt"], 36089)) ** 5.2559
        sigma = p / (t / 288.15)
        return s["ias"] / math.sqrt(sigma)

    # -- messages to the bridge
    def sim_info(self):
        return struct.pack("<hh", 64, PLATFORM_LINUX) + \
            pstr("%d.%d.%d" % XP_VERSION) + pstr("%d.%d.%d" % PLUGIN_VERSION) + \
            struct.pack("<HHH", *XP_VERSION) + struct.pack("<HHH", *PLUGIN_VERSION) + \
            struct.pack("<IH", XPLM_VERSION, PLUGIN_FENVIREX)

    def aircraft_info(self):
        with self.lock:
            s = self.state
            b = struct.pack("<hhhhiih", 0, SDK_737, ENGINE_JET, 2, int(self.zfw()), MGW, self.reload_count)
            b += struct.pack("<q", CAPABILITIES)
            b += pstr("Aircraft/Laminar Research/Boeing B737-800/b738.acf") + pstr("B738") + pstr("N738FR")
            b += struct.pack("<H", len(s["stations"]))
            for name, typ, mx, w in s["stations"]:
                b += pstr(name) + struct.pack("<hdd", typ, mx, w)
            b += struct.pack("<H", len(s["tanks"]))
            for idx, amount, mx, x, y, z in s["tanks"]:
                b += struct.pack("<Hddfff", idx, amount, mx, x, y, z)
            return b

    def position(self):
        with self.lock:
            s = self.state
            agl = s["alt"] - s["ground"]
            ground_phase = s["phase"] in (GATE, PUSHBACK, ENGINE_START, TAXI_OUT, ROLLOUT, TAXI_IN, PARKED, SHUTDOWN, DONE)
            tx = TX_IDENT if s["sim_t"] < s["ident_until"] else s["xpdr_state"]
            touchdown = s["touchdown_latch"]
            s["touchdown_latch"] = False
            wd, ws = self.wind()
            t_c = isa_temp_k(s["alt"]) - 273.15 + 3
            pressure = 101600 * (1 - 6.8756e-6 * min(s["alt"], 36089)) ** 5.2559
            mach = self.tas() / (38.967854 * math.sqrt(isa_temp_k(s["alt"])))
            secs = int((s["clock"] - datetime.datetime(s["clock"].year, 1, 1)).total_seconds())
            aoa = 0.0 if s["on_ground"] else s["pitch"] - math.degrees(math.atan2(s["vs"] / 101.27, max(1.0, self.tas())))
            b = struct.pack("<dd", s["lat"], s["lon"])
            b += struct.pack("<12?", s["spoilers"], s["running"], s["paused"], False, touchdown,
                             s["on_ground"], False, s["brake"], False, False, False, s["reverse"])
            b += struct.pack("<B", tx)
            b += struct.pack("<4H", int(round(s["hdg"])) % 360, int(round(s["hdg"] - MAG_VAR)) % 360, 4500, 4)
            b += struct.pack("<9h", *[max(-32768, min(32767, int(round(v)))) for v in (
                s["ias"], s["gs"], s["vs"], s["td_vs"], ws, round(wd) % 360, t_c, s["rate"], 2)])
            b += struct.pack("<ii?ii", int(round(s["alt"])), int(round(agl)), s["gear"], int(self.fuel()),
                             int(self.zfw() + self.fuel()))
            b += struct.pack("<Iiff", s["xpdr_code"], int(pressure), s["flaps"], 10.0)
            b += struct.pack("<I", secs)
            b += struct.pack("<8d", mach, s["td_g"], s["pitch"], s["bank"],
                             1.0 + (0.2 if touchdown else 0.0), aoa, 0.25, s["alt"])
            for e in range(6):
                if e < 2:
                    b += struct.pack("<dddI", s["n1"][e], s["n2"][e], s["throttle"][e], int(s["ff"][e]))
                else:
                    b += struct.pack("<dddI", 0.0, 0.0, 0.0, 0)
            r = s["radios"]
            b += struct.pack("<5i", r[NAV1], r[NAV2], r[COM1], r[COM2], r[ADF1])
            ap = s["ap"]
            b += struct.pack("<10?", ap["hdg"], ap["nav"], ap["gps"], ap["apr"], ap["alt"], ap["lnav"],
                             ap["ias"], ap["mch"], ap["vnav"], ap["flch"])
            b += struct.pack("<H", 35 if not ground_phase else 30)
            b += struct.pack("<i", s["doors"])
            assert len(b) == 360, len(b)
            return b

    def status(self):
        with self.lock:
            s = self.state
            return "%s: %s, fuel %d lbs, rate %dx%s" % (PHASE_NAMES[s["phase"]], self.where(), self.fuel(),
                                                     s["rate"], ", paused" if s["paused"] else "")


def angle_diff(a, b):
    return (a - b + 540) % 360 - 180


def approach_angle(v, target, rate, dt):
    d = angle_diff(target, v)
    step = max(-rate * dt, min(rate * dt, d))
    return (v + step) % 360


# ---- output --------------------------------------------------------------------------------

_print_lock = threading.Lock()


def log(msg):
    with _print_lock:
        print("%s %s" % (time.strftime("%H:%M:%S"), msg), flush=True)


# ---- connections ---------------------------------------------------------------------------

class Client:
    def __init__(self, world, conn, addr):
        self.world, self.conn, self.addr = world, conn, addr
        self.send_lock = threading.Lock()
        self.next_id = 1
        self.alive = True

    def send(self, *messages):
        """Sends (type, payload) messages in one write."""
        with self.send_lock:
            data = b""
            for msg_type, payload in messages:
                data += frame(self.next_id, msg_type, payload)
                self.next_id += 1
            try:
                self.conn.sendall(data)
            except OSError:
                self.alive = False

    def ack(self, msg_id):
        self.send((ACK, struct.pack("<I", msg_id)))

    def run(self):
        log("bridge connected from %s:%d" % self.addr)
        self.world.start()
        # SimInfo, AircraftInfo and a first position in one write
        self.send((SIM_INFO, self.world.sim_info()), (AIRCRAFT_INFO, self.world.aircraft_info()),
                  (POSITION_DATA, self.world.position()))
        buf = b""
        try:
            while self.alive:
                data = self.conn.recv(8192)
                if not data:
                    break
                buf += data
                while len(buf) >= HEADER_SIZE:
                    magic, msg_id, msg_type, size = struct.unpack_from("<HIHI", buf, 0)
                    if magic != HEADER:
                        nxt = buf.find(struct.pack("<H", HEADER), 1)
                        log("<- bad header 0x%04X, skipping %d bytes" % (magic, len(buf) if nxt < 0 else nxt))
                        buf = b"" if nxt < 0 else buf[nxt:]
                        continue
                    total = HEADER_SIZE + size + FOOTER_SIZE
                    if len(buf) < total:
                        break
                    footer, = struct.unpack_from("<H", buf, total - FOOTER_SIZE)
                    payload = buf[HEADER_SIZE:HEADER_SIZE + size]
                    buf = buf[total:]
                    if footer != FOOTER:
                        log("<- #%d bad footer 0x%04X, dropped" % (msg_id, footer))
                        continue
                    self.handle(msg_id, msg_type, payload)
        except OSError as e:
            log("connection error: %s" % e)
        finally:
            self.alive = False
            try:
                self.conn.close()
            except OSError:
                pass
            log("bridge disconnected")

    def handle(self, msg_id, msg_type, payload):
        name = MSG_NAMES[msg_type] if msg_type < len(MSG_NAMES) else "type 0x%02X" % msg_type
        r = Reader(payload)
        w = self.world
        s = w.state
        do_ack, resend_info = False, False
        try:
            with w.lock:
                if msg_type == RADIO_FREQUENCY:
                    radio = r.take("<H")
                    value = r.take("<H") if (radio == XPDR and r.left == 4) else r.take("<I")
                    course = r.take("<H")
                    text, do_ack = self.radio(radio, value, course)
                elif msg_type == TRANSPONDER:
                    state, ident = r.take("<H"), r.take("<?")
                    if ident:
                        s["ident_until"] = s["sim_t"] + 18
                        text = "IDENT (mode %s)" % TX_NAMES[s["xpdr_state"]]
                    elif state < len(TX_NAMES):
                        s["xpdr_state"] = state
                        text = "mode %s" % TX_NAMES[state]
                    else:
                        text = "unknown mode %d, ignored" % state
                elif msg_type == EXIT_STATUS:
                    door, open_ = r.take("<H"), r.take("<?")
                    if door == ALL_EXITS:
                        if open_:
                            s["doors"] = 0 if s["doors"] else (1 << DOORS) - 1
                        else:
                            s["doors"] = 0
                        text = "all exits %s" % ("open" if s["doors"] else "closed")
                    elif door < DOORS:
                        s["doors"] = (s["doors"] | (1 << door)) if open_ else (s["doors"] & ~(1 << door))
                        text = "exit %d %s" % (door, "open" if open_ else "closed")
                    else:
                        text = "exit %d does not exist" % door
                    text += " (mask 0x%03X)" % s["doors"]
                    do_ack = True
                elif msg_type == SET_SIM_RATE:
                    rate = r.take("<H")
                    if rate == 0:
                        s["paused"] = True
                        text = "paused"
                    else:
                        s["paused"], s["rate"] = False, min(rate, 16)
                        text = "running at %dx" % s["rate"]
                    do_ack = True
                elif msg_type == SET_PARKING_BRAKE:
                    s["brake"] = r.take("<?")
                    s["brake_held"] = 0.0
                    text = "parking brake %s" % ("set" if s["brake"] else "released")
                elif msg_type == SET_CRASH_DETECT:
                    s["crash_detect"] = r.take("<?")
                    text = "crash detection %s" % ("on" if s["crash_detect"] else "off")
                elif msg_type == SET_TIME:
                    secs, days = r.take("<I"), r.take("<I")
                    year = s["clock"].year
                    s["clock"] = datetime.datetime(year, 1, 1) + datetime.timedelta(days=days, seconds=secs)
                    text = "sim time %s UTC" % s["clock"].strftime("%Y-%m-%d %H:%M:%S")
                elif msg_type == WEIGHT_STATIONS:
                    text = self.weights(r)
                    resend_info = text.startswith("applied")
                elif msg_type == SIM_MESSAGE:
                    secs, scroll, msg = r.take("<H"), r.take("<?"), r.cstr()
                    text = "\"%s\" for %ds%s" % (msg, secs, ", scrolling" if scroll else "")
                elif msg_type == PLAY_SOUND:
                    text = "play \"%s\"" % r.cstr()
                elif msg_type == SAVE_FLIGHT:
                    sit = r.cstr()
                    w.saved[sit] = copy.deepcopy(s)
                    text = "saved situation \"%s\" (%s)" % (sit, w.where())
                    do_ack = True
                elif msg_type == RESTORE_FLIGHT:
                    sit = r.cstr()
                    if sit in w.saved:
                        w.state = s = copy.deepcopy(w.saved[sit])
                        s["started"] = True
                        w.reload_count += 1
                        text = "restored situation \"%s\" (%s)" % (sit, w.where())
                        do_ack, resend_info = True, True
                    else:
                        text = "no saved situation \"%s\", not restored" % sit
                elif msg_type == FLIGHT_PHASE:
                    text = "phase %s" % (r.take("<H") if r.left >= 2 else "?")
                else:
                    text = "ignored (%d bytes)" % len(payload)
        except ValueError as e:
            text = "malformed: %s" % e
            do_ack = False
        log("<- #%d %s: %s%s" % (msg_id, name, text, " [ACK]" if do_ack else ""))
        if do_ack:
            self.ack(msg_id)
        if resend_info:
            self.send((AIRCRAFT_INFO, w.aircraft_info()))

    def radio(self, radio, value, course):
        s = self.world.state
        if radio == XPDR:
            code = "%04d" % value
            if value > 7777 or any(c in "89" for c in code):
                return "XPDR code %s refused" % code, False
            s["xpdr_code"] = value
            return "XPDR code %s" % code, True
        if radio >= len(RADIO_NAMES):
            return "unknown radio %d" % radio, False
        name = RADIO_NAMES[radio]
        if radio == ADF1:
            khz = value // 100
            if not 190 <= khz <= 1750:
                return "ADF1 %d kHz refused" % khz, False
            s["radios"][ADF1] = khz
            return "ADF1 %d kHz" % khz, True
        lo, hi = (10800, 11795) if radio in (NAV1, NAV2) else (11800, 13699)
        if not lo <= value <= hi:
            return "%s %d.%02d refused" % (name, value // 100, value % 100), False
        s["radios"][radio] = value
        text = "%s %d.%02d" % (name, value // 100, value % 100)
        if radio in (NAV1, NAV2) and course != 0xFFFF:
            s["courses"][radio] = course % 360
            text += " course %03d" % (course % 360)
        return text, True

    def weights(self, r):
        s = self.world.state
        op, apply_ = r.take("<H"), r.take("<?")
        if op == PAYLOAD_PAXCOUNT:
            count = r.take("<H")
            what = "passenger count %d" % count
            if apply_:
                for st in s["stations"]:
                    if st[1] == PT_PAXCOUNT:
                        st[3] = float(min(count, st[2]))
        elif op == PAYLOAD_FUEL:
            n = r.take("<H")
            parts = []
            for _ in range(n):
                idx, amount = r.take("<H"), r.take("<I")
                tank = next((t for t in s["tanks"] if t[0] == idx), None)
                if tank is None:
                    parts.append("tank %d unknown" % idx)
                    continue
                if apply_:
                    tank[1] = float(min(amount, tank[2]))
                parts.append("tank %d = %d lbs" % (idx, tank[1] if apply_ else amount))
            what = "fuel " + (", ".join(parts) or "none") + " (total %d lbs)" % self.world.fuel()
        elif op == PAYLOAD_WEIGHT:
            pax, cargo = r.take("<d"), r.take("<d")
            what = "payload %.0f lbs passengers, %.0f lbs cargo" % (pax, cargo)
            if apply_:
                for typ, total in ((PT_PASSENGER, pax), (PT_CARGO, cargo)):
                    group = [st for st in s["stations"] if st[1] == typ]
                    cap = sum(st[2] for st in group)
                    for st in group:
                        st[3] = min(st[2], total * st[2] / cap) if cap else 0.0
                what += " (ZFW %d lbs)" % self.world.zfw()
        else:
            return "unknown operation %d" % op
        return ("applied " if apply_ else "not applied ") + what


def announce_window():
    """Announces the X-Plane window to the user32 stand-in; returns the file to remove."""
    d = os.environ.get("USER32_DIR")
    if not d:
        x = os.environ.get("XDG_RUNTIME_DIR")
        d = os.path.join(x, "user32") if x else os.path.join(os.environ.get("TMPDIR") or "/tmp", "user32-%d" % os.getuid())
    wdir = os.path.join(d, "windows")
    old = os.umask(0o077)
    try:
        os.makedirs(wdir, exist_ok=True)
    finally:
        os.umask(old)
    path = os.path.join(wdir, str(os.getpid()))
    tmp = os.path.join(wdir, ".%d.tmp" % os.getpid())
    with open(tmp, "w") as f:
        f.write("X-System\nX-System\n")
    os.replace(tmp, path)
    return path


def main():
    ap = argparse.ArgumentParser(description="Stand-in for X-Plane 11 with the fenviRex plug-in.")
    ap.add_argument("--port", type=int, default=15560, help="TCP port (default 15560)")
    ap.add_argument("--speed", type=int, default=4, help="time compression, the starting sim rate (default 4)")
    ap.add_argument("--gate", type=float, default=120, help="simulated seconds at the gate before pushback (default 120)")
    ap.add_argument("--verbose", action="store_true", help="print a status line with every position sent")
    args = ap.parse_args()

    world = World(max(1, min(args.speed, 16)), args.gate)
    srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(("127.0.0.1", args.port))
    srv.listen(4)

    window = announce_window()

    def cleanup(*_):
        try:
            os.remove(window)
        except OSError:
            pass
        log("X-Plane stand-in stopped")
        os._exit(0)

    signal.signal(signal.SIGTERM, cleanup)
    signal.signal(signal.SIGINT, cleanup)
    log("X-Plane %d.%d stand-in (fenviRex plug-in %d.%d.%d) on 127.0.0.1:%d, %dx, window file %s"
        % (XP_VERSION[0], XP_VERSION[1], PLUGIN_VERSION[0], PLUGIN_VERSION[1], PLUGIN_VERSION[2],
           args.port, world.state["rate"], window))

    clients = []
    clients_lock = threading.Lock()

    def sim_loop():
        last = time.monotonic()
        n = 0
        while True:
            time.sleep(max(0.0, last + 1.0 - time.monotonic()))
            now = time.monotonic()
            try:
                world.tick(now - last)
                n += 1
                with clients_lock:
                    clients[:] = [c for c in clients if c.alive]
                    live = list(clients)
                if live:
                    pos = world.position()
                    for c in live:
                        c.send((POSITION_DATA, pos))
                if args.verbose or n % 60 == 0:
                    log(world.status())
            except Exception as e:           # keep the simulator running
                log("simulator error: %r" % e)
            last = now

    threading.Thread(target=sim_loop, daemon=True).start()
    try:
        while True:
            conn, addr = srv.accept()
            conn.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
            c = Client(world, conn, addr)
            with clients_lock:
                clients.append(c)
            threading.Thread(target=c.run, daemon=True).start()
    finally:
        cleanup()


if __name__ == "__main__":
    main()
