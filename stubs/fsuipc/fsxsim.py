#!/usr/bin/env python3
"""Stand-in simulator: Microsoft Flight Simulator X with FSUIPC 4 inside it.

It keeps the FSUIPC offset space in the file the stand-in `Fsuipc` class (stubs/fsuipc/Fsuipc.cs)
reads and writes, flies a Boeing 737-800 (or, with --aircraft, a Level-D 767 or an iFly 747) from
a gate at KJFK to a gate at KBOS (push back, taxi, take-off, climb, cruise, descent, approach,
landing, taxi in, engines off) and obeys what the client writes: pause, sim rate, slew, controls
sent to 0x3110 (pause, parking brake, exits, jetway, fuel valves), fuel tank levels, payload
stations, failures, radios, transponder, UTC time, on-screen messages and saving/loading a
flight. It prints a line for each write it sees.

File layout (shared with Fsuipc.cs):
  0x00000-0x0FFFF  the offset space
  0x10000          int32 journal bytes in use, int32 writes dropped
  0x10008-0x1FFFF  journal of client writes: { uint16 offset, uint16 size, data }
  <file>.pid       this process's id (the client's IsRunning checks it)
Both sides hold an fcntl record lock (fcntl.lockf here) on bytes 0-0x1FFFF while they use it.

At start it writes, under its state folder, an FSX folder (with an empty fsx.exe, so a registry
SetupPath can point at it) holding SimObjects/Airplanes/<aircraft> with the aircraft.cfg the
client reads and the .air file whose path it puts at 0x3C00.

Python 3 standard library only.
"""

import argparse
import datetime
import fcntl
import json
import math
import os
import signal
import struct
import sys
import time

SPACE_SIZE = 0x10000
JOURNAL_HEADER = 0x10000
JOURNAL_START = 0x10008
FILE_SIZE = 0x20000

FSUIPC_VERSION = 0x49740002   # v4.974b
FS_CODE_FSX = 8
FSX_SUBVERSION = 3            # SP2

FT_PER_M = 3.2808399
KT_PER_MS = 1.9438444924406046
NM_M = 1852.0
EARTH_R = 6371008.8

# Controls (parameters of writes to 0x3110)
KEY_SELECT_1 = 0x10002
KEY_PARK_BRAKE = 0x100D8
KEY_PAUSE_ON = 0x10102
KEY_PAUSE_OFF = 0x10103
KEY_AIRCRAFT_EXIT = 0x10355
KEY_TOGGLE_FUEL_VALVE_ALL = 0x103BD
KEY_TOGGLE_FUEL_VALVE_ENG1 = 0x103BE
KEY_PANEL_ID_OPEN = 0x103CB
KEY_PANEL_ID_CLOSE = 0x103CC
KEY_JETWAY = 0x10487
CONTROL_NAMES = {
    KEY_PARK_BRAKE: "PARKING_BRAKES", KEY_PAUSE_ON: "PAUSE_ON", KEY_PAUSE_OFF: "PAUSE_OFF",
    KEY_AIRCRAFT_EXIT: "TOGGLE_AIRCRAFT_EXIT", KEY_JETWAY: "TOGGLE_JETWAY",
    KEY_PANEL_ID_OPEN: "PANEL_ID_OPEN", KEY_PANEL_ID_CLOSE: "PANEL_ID_CLOSE",
    KEY_TOGGLE_FUEL_VALVE_ALL: "TOGGLE_FUEL_VALVE_ALL",
}

# Fuel tanks: (name, level offset); capacity in US gallons sits at level offset + 4
TANKS = [("Center", 0x0B74), ("Left Main", 0x0B7C), ("Left Aux", 0x0B84), ("Left Tip", 0x0B8C),
         ("Right Main", 0x0B94), ("Right Aux", 0x0B9C), ("Right Tip", 0x0BA4), ("Center 2", 0x1244),
         ("Center 3", 0x124C), ("External 1", 0x1254), ("External 2", 0x125C)]
FULL_LEVEL = 128 * 65536
LB_PER_GAL = 6.7

PAYLOAD_BASE = 0x1400
PAYLOAD_STRIDE = 48

# Failure offsets written by the client
FAILURES = {
    0x0B64: "ADF", 0x0B66: "Altimeter", 0x0B67: "Attitude", 0x0B68: "COM1", 0x0B69: "Compass",
    0x0B6D: "Airspeed", 0x0B6E: "VSI", 0x0B6F: "Transponder", 0x0B70: "NAV1", 0x0B71: "Pitot heat",
    0x3BD6: "ADF (all)", 0x3BD7: "Airspeed (all)", 0x3BD8: "Altimeter (all)", 0x3BD9: "Attitude (all)",
    0x3BDA: "COM1 (all)", 0x3BDB: "COM2", 0x3BDC: "Compass (all)", 0x3BDF: "Fuel indicators",
    0x3BE1: "NAV1 (all)", 0x3BE2: "NAV2", 0x3BE3: "Pitot heat (all)", 0x3BE4: "Transponder (all)",
    0x3BE7: "VSI (all)",
}
CONTROL_FAILURES = {0x01: "Flaps", 0x02: "Spoilers", 0x04: "Gear", 0x10: "Reverser 1", 0x20: "Reverser 2",
                    0x40: "Reverser 3", 0x80: "Reverser 4"}

# Light bits at 0x0D0C
L_NAV, L_BEACON, L_LANDING, L_TAXI, L_STROBE, L_INSTR, L_RECOG, L_WING, L_LOGO, L_CABIN = [1 << i for i in range(10)]

# The route: KJFK terminal 4 -> runway 04L -> KBOS runway 04R -> terminal
KJFK = {"icao": "KJFK", "elev_ft": 13.0, "magvar": -13.0}
KBOS = {"icao": "KBOS", "elev_ft": 20.0, "magvar": -15.0}
JFK_GATE = (40.64455, -73.78300, 150.0)
JFK_TAXI = [(40.64170, -73.78720), (40.63330, -73.79350), (40.62560, -73.79180), (40.62210, -73.78560)]
JFK_RWY_HDG = 31.0          # 04L, true
BOS_THRESHOLD = (42.35140, -71.01060)
BOS_RWY_HDG = 34.0          # 04R, true
BOS_TAXI = [(42.36380, -71.00420), (42.36530, -71.01380), (42.36400, -71.02050)]
FINAL_FIX_NM = 10.0
GATE_CG_HEIGHT_M = 2.5       # centre of gravity above the ground when on the wheels

PHASES = ["GATE", "ENGINE_START", "PUSHBACK", "TAXI_OUT", "TAKEOFF", "CLIMB", "CRUISE", "DESCENT",
          "APPROACH", "ROLLOUT", "TAXI_IN", "PARKED", "SHUTDOWN"]
START_PHASES = {"gate": "GATE", "pushback": "PUSHBACK", "taxi": "TAXI_OUT", "takeoff": "TAKEOFF",
                "climb": "CLIMB", "cruise": "CRUISE", "descent": "DESCENT", "approach": "APPROACH",
                "landing": "ROLLOUT", "taxiin": "TAXI_IN", "parked": "PARKED", "shutdown": "SHUTDOWN"}

FLAP_DETENTS = [0, 1, 2, 5, 10, 15, 25, 30, 40]

# Aircraft the stand-in can load (--aircraft). Tanks: FSUIPC tank index -> (US gallons, start level).
# The Level-D 767 and iFly 747 are found by the client from their .air file names, which start
# their add-on SDK links.
AIRCRAFT = {
    "b738": {"folder": "B737_800", "air": "B737_800.air", "title": "Boeing 737-800 fenviRex", "model": "B738",
             "ui_type": "737-800", "tail": "N738FR", "engines": 2, "empty": 91300.0, "mgw": 174200.0,
             "tanks": {0: (4299, 0.10), 1: (1288, 0.90), 4: (1288, 0.90)},
             "payload": [("Pilot", 170.0), ("First Officer", 170.0), ("Forward Cabin", 6800.0),
                         ("Aft Cabin", 8500.0), ("Forward Cargo", 2000.0), ("Aft Cargo", 2500.0)]},
    "ld767": {"folder": "Level-D 767-300ER", "air": "B767-300.air", "title": "Level-D Simulations B767-300ER fenviRex",
              "model": "B763", "ui_type": "767-300ER", "tail": "N763FR", "engines": 2, "empty": 198440.0, "mgw": 412000.0,
              "tanks": {0: (12460, 0.10), 1: (6225, 0.90), 4: (6225, 0.90)},
              "payload": [("Pilot", 170.0), ("First Officer", 170.0), ("Business Class", 5100.0),
                          ("Economy Class", 34000.0), ("Forward Cargo", 6000.0), ("Aft Cargo", 5000.0)]},
    "ifly744": {"folder": "iFly 744", "air": "iFly744_GE.air", "title": "iFly 747-400 GE fenviRex",
                "model": "B744", "ui_type": "747-400", "tail": "N744FR", "engines": 4, "empty": 394100.0, "mgw": 875000.0,
                "tanks": {0: (17164, 0.10), 1: (12540, 0.90), 2: (4420, 0.90), 3: (1320, 0.90), 4: (12540, 0.90),
                          5: (4420, 0.90), 6: (1320, 0.90), 7: (3300, 0.0)},
                "payload": [("Pilot", 170.0), ("First Officer", 170.0), ("Upper Deck", 10200.0), ("Main Deck Fwd", 30600.0),
                            ("Main Deck Aft", 27200.0), ("Forward Cargo", 12000.0), ("Aft Cargo", 11000.0)]},
}


def log(msg, sim=None):
    stamp = sim.utc.strftime("%H:%M:%SZ") if sim is not None else "--:--:--"
    print("[fsxsim %s] %s" % (stamp, msg), flush=True)


# ---------------------------------------------------------------- geography

def bearing_to(lat1, lon1, lat2, lon2):
    p1, p2 = math.radians(lat1), math.radians(lat2)
    dl = math.radians(lon2 - lon1)
    y = math.sin(dl) * math.cos(p2)
    x = math.cos(p1) * math.sin(p2) - math.sin(p1) * math.cos(p2) * math.cos(dl)
    return (math.degrees(math.atan2(y, x)) + 360.0) % 360.0


def distance_m(lat1, lon1, lat2, lon2):
    p1, p2 = math.radians(lat1), math.radians(lat2)
    dp, dl = p2 - p1, math.radians(lon2 - lon1)
    a = math.sin(dp / 2) ** 2 + math.cos(p1) * math.cos(p2) * math.sin(dl / 2) ** 2
    return 2 * EARTH_R * math.asin(min(1.0, math.sqrt(a)))


def move(lat, lon, brg, dist):
    p1, l1, b = math.radians(lat), math.radians(lon), math.radians(brg)
    d = dist / EARTH_R
    p2 = math.asin(math.sin(p1) * math.cos(d) + math.cos(p1) * math.sin(d) * math.cos(b))
    l2 = l1 + math.atan2(math.sin(b) * math.sin(d) * math.cos(p1), math.cos(d) - math.sin(p1) * math.sin(p2))
    return math.degrees(p2), (math.degrees(l2) + 540.0) % 360.0 - 180.0


def turn_toward(hdg, target, max_step):
    diff = (target - hdg + 540.0) % 360.0 - 180.0
    step = max(-max_step, min(max_step, diff))
    return (hdg + step) % 360.0, diff


def bcd(value, digits=4):
    out = 0
    for i, ch in enumerate(("%0" + str(digits) + "d") % value):
        out = (out << 4) | int(ch)
    return out


def unbcd(value):
    return int("%x" % value) if value >= 0 else 0


def freq_to_bcd(freq):
    # 123.10 -> 0x2310 (the leading 1 is implied)
    return bcd(int(round(freq * 100)) - 10000)


def bcd_to_freq(value):
    return 100.0 + int("%04x" % (value & 0xFFFF)) / 100.0


# ---------------------------------------------------------------- the aircraft and its flight

class Sim:
    def __init__(self, args):
        self.args = args
        self.utc = args.utc
        self.phase = "GATE"
        self.phase_time = 0.0
        self.lat, self.lon, self.hdg = JFK_GATE
        self.alt_ft = KJFK["elev_ft"] + GATE_CG_HEIGHT_M * FT_PER_M
        self.ground_ft = KJFK["elev_ft"]
        self.ias = 0.0
        self.vs_fpm = 0.0
        self.pitch = 0.0
        self.bank = 0.0
        self.on_ground = True
        self.td_vs_fpm = 0.0
        self.td_g = 0.0
        self.taxi_index = 0
        self.push_dist = 0.0
        self.flaps = 0
        self.gear_down = True
        self.spoilers = 0
        self.park_brake = True
        self.brake_hold = 0.0
        self.pushback = False
        self.lights = L_NAV | L_LOGO | L_CABIN | L_INSTR
        self.ap = {"master": 0, "hdg": 0, "nav": 0, "gps": 0, "alt": 0, "apr": 0, "ias": 0, "mach": 0}
        self.aircraft = AIRCRAFT[args.aircraft]
        self.engines = [{"comb": 0, "n1": 0.0, "n2": 0.0, "ff": 0.0, "thr": 0, "rev": 0.0, "valve": True} for _ in range(self.aircraft["engines"])]
        self.engine_failed = 0
        self.tanks = {t: lvl for t, (_, lvl) in self.aircraft["tanks"].items()}      # level fraction
        self.capacity = {t: gal for t, (gal, _) in self.aircraft["tanks"].items()}   # US gallons
        self.empty_weight = self.aircraft["empty"]
        self.max_gross = self.aircraft["mgw"]
        self.payload = [[name, weight] for name, weight in self.aircraft["payload"]]
        self.exits = 0
        self.exit_armed = False
        self.jetway = True
        self.paused = False
        self.slew = False
        self.sim_rate = 1.0
        self.com1, self.com2 = 0x2310, 0x2500           # 123.10, 125.00
        self.nav1, self.nav2 = 0x1030, 0x1310           # 110.30, 113.10
        self.obs1, self.obs2 = 44, 0
        self.adf, self.adf_ext = 0x0379, 0
        self.squawk = 0x2000
        self.mode_c = 0
        self.ident = 0
        self.crash_detect = 0
        self.failures = set()
        self.failure_bits = 0
        self.reload = 1
        self.message = ""
        self.route_len = distance_m(JFK_GATE[0], JFK_GATE[1], BOS_THRESHOLD[0], BOS_THRESHOLD[1])
        self.final_fix = move(BOS_THRESHOLD[0], BOS_THRESHOLD[1], (BOS_RWY_HDG + 180) % 360, FINAL_FIX_NM * NM_M)
        self.waiting_fuel = False
        self.last_dist = None

    # ---- derived values
    @property
    def fuel_lb(self):
        return sum(self.tanks[t] * self.capacity[t] * LB_PER_GAL for t in self.tanks)

    @property
    def zfw(self):
        return self.empty_weight + sum(w for _, w in self.payload)

    @property
    def agl_ft(self):
        return self.alt_ft - self.ground_ft - (GATE_CG_HEIGHT_M * FT_PER_M if self.on_ground else 0)

    @property
    def tas(self):
        return self.ias * (1.0 + 0.02 * max(0.0, self.alt_ft) / 1000.0)

    @property
    def gs(self):
        return 2.0 if self.pushback else self.tas

    def temp_c(self):
        return 15.0 - 1.98 * max(0.0, self.alt_ft) / 1000.0

    def mach(self):
        return self.tas / (661.47 * math.sqrt((self.temp_c() + 273.15) / 288.15))

    def set_phase(self, phase, why=""):
        if phase != self.phase:
            self.phase = phase
            self.phase_time = 0.0
            log("phase %s%s" % (phase, (" - " + why) if why else ""), self)

    # ---- flight
    def step(self, dt):
        """Advance the flight by dt simulated seconds."""
        while dt > 0:
            d = min(dt, 0.5)
            self._step(d)
            dt -= d

    def _fly_toward(self, lat, lon, d, turn_rate):
        brg = bearing_to(self.lat, self.lon, lat, lon)
        self.hdg, diff = turn_toward(self.hdg, brg, turn_rate * d)
        if not self.on_ground:
            self.bank = max(-25.0, min(25.0, diff * 1.5))
        return distance_m(self.lat, self.lon, lat, lon)

    def _engines(self, n1_target, ff_target, d, rev=0.0):
        for i, e in enumerate(self.engines):
            if (self.engine_failed & (1 << i)) or not e["valve"] or self.fuel_lb <= 1.0:
                e["comb"] = 0
            running = e["comb"] == 1
            target, ff = (n1_target, ff_target) if running else (0.0, 0.0)
            e["n1"] += (target - e["n1"]) * min(1.0, d / 4.0)
            e["n2"] = min(100.0, e["n1"] * 0.6 + 45.0) if e["n1"] > 5 else e["n1"] * 3
            e["ff"] = ff
            e["thr"] = int(max(0.0, min(1.0, (target - 20.0) / 75.0)) * 16384) if running else 0
            e["rev"] = rev if running else 0.0
        burn = sum(e["ff"] for e in self.engines) * d / 3600.0
        self._burn(burn)

    def _burn(self, lb):
        # The centre tank feeds first, then the other tanks in step with what they hold
        cap = self.capacity[0] * LB_PER_GAL
        take = min(lb, self.tanks[0] * cap)
        self.tanks[0] -= take / cap
        lb -= take
        others = {t: self.tanks[t] * self.capacity[t] * LB_PER_GAL for t in self.tanks if t != 0}
        held = sum(others.values())
        for t, have in others.items():
            if held > 0:
                self.tanks[t] = max(0.0, self.tanks[t] - min(have, lb * have / held) / (self.capacity[t] * LB_PER_GAL))

    def _speed_to(self, target, rate, d):
        if self.ias < target:
            self.ias = min(target, self.ias + rate * d)
        else:
            self.ias = max(target, self.ias - rate * d)

    def _move(self, d):
        dist = self.gs / KT_PER_MS * d
        if self.pushback:
            self.lat, self.lon = move(self.lat, self.lon, (self.hdg + 180.0) % 360.0, dist)
        else:
            self.lat, self.lon = move(self.lat, self.lon, self.hdg, dist)
        self.alt_ft += self.vs_fpm / 60.0 * d
        frac = min(1.0, distance_m(JFK_GATE[0], JFK_GATE[1], self.lat, self.lon) / self.route_len)
        self.ground_ft = KJFK["elev_ft"] + (KBOS["elev_ft"] - KJFK["elev_ft"]) * frac
        if self.on_ground:
            self.alt_ft = self.ground_ft + GATE_CG_HEIGHT_M * FT_PER_M

    def _ground_hold(self, d):
        """A set parking brake stops a taxiing aircraft; the crew lets it off after a while."""
        if self.park_brake and self.phase in ("PUSHBACK", "TAXI_OUT", "TAKEOFF", "TAXI_IN"):
            self.ias = max(0.0, self.ias - 10.0 * d)
            self.brake_hold += d
            if self.brake_hold > 15.0:
                self.park_brake = False
                self.brake_hold = 0.0
                log("crew releases the parking brake", self)
            return True
        return False

    def _step(self, d):
        self.phase_time += d
        self.utc += datetime.timedelta(seconds=d)
        p = self.phase

        if p == "GATE":
            self.ias = 0.0
            self._engines(0.0, 0.0, d)
            if self.phase_time >= self.args.gate_wait:
                if self.fuel_lb < 500.0:
                    if not self.waiting_fuel:
                        log("crew waits for fuel (%.0f lb on board)" % self.fuel_lb, self)
                    self.waiting_fuel = True
                    return
                if self.exits:
                    log("crew closes exits (0x%02x) for departure" % self.exits, self)
                    self.exits = 0
                if self.jetway:
                    log("jetway retracted", self)
                    self.jetway = False
                for e in self.engines:
                    e["comb"] = 1 if e["valve"] else 0
                self.lights |= L_BEACON
                self.set_phase("ENGINE_START")
        elif p == "ENGINE_START":
            self._engines(21.0, 1100.0, d)
            if self.phase_time >= 60.0:
                if self.park_brake:
                    log("crew releases the parking brake", self)
                self.park_brake = False
                self.pushback = True
                self.set_phase("PUSHBACK")
        elif p == "PUSHBACK":
            self._engines(21.0, 1100.0, d)
            if not self._ground_hold(d):
                self._move(d)
                self.push_dist += self.gs / KT_PER_MS * d
            if self.push_dist >= 60.0:
                self.pushback = False
                self.flaps = 5
                self.lights |= L_TAXI
                self.set_phase("TAXI_OUT")
        elif p == "TAXI_OUT":
            self._engines(25.0, 1200.0, d)
            if self._ground_hold(d):
                return
            self._speed_to(15.0, 2.0, d)
            wp = JFK_TAXI[self.taxi_index]
            if self._fly_toward(wp[0], wp[1], d, 30.0) < 30.0:
                self.taxi_index += 1
                if self.taxi_index >= len(JFK_TAXI):
                    self.hdg = JFK_RWY_HDG
                    self.lights = (self.lights | L_LANDING | L_STROBE) & ~L_TAXI
                    self.mode_c = 1
                    log("lined up runway 04L, transponder to mode C", self)
                    self.set_phase("TAKEOFF")
                    return
            self._move(d)
        elif p == "TAKEOFF":
            self._engines(92.0, 7000.0, d)
            if self._ground_hold(d):
                return
            self._speed_to(160.0, 3.0, d)
            if self.ias >= 150.0:
                self.pitch = min(15.0, self.pitch + 3.0 * d)
            if self.ias >= 155.0 and self.on_ground:
                self.on_ground = False
                self.vs_fpm = 1500.0
                log("lift-off", self)
            self._move(d)
            if not self.on_ground and self.agl_ft > 35.0:
                self.set_phase("CLIMB")
        elif p == "CLIMB":
            self._engines(88.0, 5200.0, d)
            self.vs_fpm = min(2500.0, self.vs_fpm + 500.0 * d)
            self._speed_to(250.0 if self.alt_ft < 10000 else 290.0, 2.0, d)
            self.pitch = 12.0
            if self.gear_down and self.agl_ft > 400:
                self.gear_down = False
                log("gear up", self)
            if self.flaps and self.agl_ft > 1000 and self.flaps > 1:
                self.flaps = 1
            if self.flaps and self.agl_ft > 3000:
                self.flaps = 0
                log("flaps up", self)
            if not self.ap["master"] and self.agl_ft > 1000:
                self.ap.update(master=1, nav=1, gps=1, ias=1)
                log("autopilot on", self)
            if self.alt_ft > 10000:
                self.lights &= ~L_LANDING
            if self.agl_ft > 3000:
                self._fly_toward(self.final_fix[0], self.final_fix[1], d, 3.0)
            self._move(d)
            if self.alt_ft >= self.args.cruise:
                self.alt_ft = self.args.cruise
                self.vs_fpm = 0.0
                self.ap["alt"] = 1
                self.set_phase("CRUISE", "level at FL%03d" % (self.args.cruise / 100))
            elif self._tod_reached():
                self.set_phase("DESCENT", "short leg, no cruise")
        elif p == "CRUISE":
            self._engines(82.0, 2600.0, d)
            self.vs_fpm = 0.0
            self.pitch = 2.5
            self._speed_to(290.0, 2.0, d)
            self._fly_toward(self.final_fix[0], self.final_fix[1], d, 3.0)
            self._move(d)
            if self._tod_reached():
                self.ap["alt"] = 0
                self.set_phase("DESCENT", "top of descent")
        elif p == "DESCENT":
            self._engines(32.0, 1000.0, d)
            dist = self._fly_toward(self.final_fix[0], self.final_fix[1], d, 3.0)
            minutes = max(0.5, dist / (self.gs / KT_PER_MS) / 60.0) if self.gs > 0 else 1.0
            need = (self.alt_ft - 3000.0 - KBOS["elev_ft"]) / minutes
            self.vs_fpm = -max(0.0, min(3000.0, need)) if self.alt_ft > 3000.0 + KBOS["elev_ft"] else 0.0
            self.pitch = -2.0 if self.vs_fpm < 0 else 2.5
            self._speed_to(280.0 if self.alt_ft > 10000 else (250.0 if self.alt_ft > 5000 else 210.0), 2.0, d)
            if self.alt_ft < 10000:
                self.lights |= L_LANDING
            self._move(d)
            passed = self.last_dist is not None and dist < 3000.0 and dist > self.last_dist
            self.last_dist = dist
            if dist < 400.0 or passed:
                self.flaps = 5
                self.ap.update(nav=0, gps=0, apr=1)
                self.set_phase("APPROACH", "established on the 04R localizer")
        elif p == "APPROACH":
            self._engines(55.0, 2200.0, d)
            dist = self._fly_toward(BOS_THRESHOLD[0], BOS_THRESHOLD[1], d, 3.0)
            # Straight at the touchdown point on the threshold
            to_go = max(5.0, dist / max(1.0, self.gs / KT_PER_MS))
            height = self.alt_ft - KBOS["elev_ft"] - GATE_CG_HEIGHT_M * FT_PER_M
            self.vs_fpm = -max(0.0, min(2500.0, height / to_go * 60.0))
            self._speed_to(140.0 if self.agl_ft < 1500 else 180.0, 1.5, d)
            self.pitch = 3.0
            if not self.gear_down and self.agl_ft < 2000:
                self.gear_down = True
                self.spoilers = 4800
                log("gear down, spoilers armed", self)
            if self.flaps < 15 and self.agl_ft < 2500:
                self.flaps = 15
            if self.flaps < 30 and self.agl_ft < 1800:
                self.flaps = 30
                log("flaps 30", self)
            if self.ap["master"] and self.agl_ft < 500:
                self.ap = dict.fromkeys(self.ap, 0)
                log("autopilot off", self)
            self._move(d)
            if self.alt_ft - self.ground_ft <= GATE_CG_HEIGHT_M * FT_PER_M or dist < 30.0:
                self.on_ground = True
                self.td_vs_fpm = -148.0
                self.td_g = 1.18
                self.vs_fpm = 0.0
                self.pitch = 0.0
                self.bank = 0.0
                self.hdg = BOS_RWY_HDG
                self.spoilers = 16383
                self.set_phase("ROLLOUT", "touchdown at %.0f fpm" % self.td_vs_fpm)
        elif p == "ROLLOUT":
            fast = self.ias > 60.0
            self._engines(70.0 if fast else 30.0, 2500.0 if fast else 1100.0, d, rev=1.0 if fast else 0.0)
            self._speed_to(20.0, 5.0, d)
            self._move(d)
            if self.ias <= 20.0:
                self.spoilers = 0
                self.flaps = 0
                self.taxi_index = 0
                self.lights = (self.lights | L_TAXI) & ~(L_LANDING | L_STROBE)
                self.mode_c = 0
                self.set_phase("TAXI_IN", "vacating, transponder to standby")
        elif p == "TAXI_IN":
            self._engines(25.0, 1100.0, d)
            if self._ground_hold(d):
                return
            self._speed_to(15.0, 2.0, d)
            wp = BOS_TAXI[self.taxi_index]
            if self._fly_toward(wp[0], wp[1], d, 30.0) < 30.0:
                self.taxi_index += 1
                if self.taxi_index >= len(BOS_TAXI):
                    self.ias = 0.0
                    self.park_brake = True
                    self.lights &= ~L_TAXI
                    self.set_phase("PARKED", "at the gate, parking brake set")
                    return
            self._move(d)
        elif p == "PARKED":
            self.ias = 0.0
            self._engines(21.0, 1000.0, d)
            if self.phase_time >= 30.0:
                for e in self.engines:
                    e["comb"] = 0
                self.lights &= ~L_BEACON
                self.set_phase("SHUTDOWN", "engines off")
        elif p == "SHUTDOWN":
            self.ias = 0.0
            self._engines(0.0, 0.0, d)

    def _tod_reached(self):
        dist_nm = distance_m(self.lat, self.lon, self.final_fix[0], self.final_fix[1]) / NM_M
        return dist_nm <= (self.alt_ft - 3000.0) / 1000.0 * 3.0 + 2.0

    # ---- what is saved with a flight
    def snapshot(self):
        keys = ["phase", "phase_time", "lat", "lon", "hdg", "alt_ft", "ground_ft", "ias", "vs_fpm", "pitch",
                "bank", "on_ground", "taxi_index", "push_dist", "flaps", "gear_down", "spoilers", "park_brake",
                "pushback", "lights", "ap", "engines", "engine_failed", "payload", "exits", "jetway",
                "com1", "com2", "nav1", "nav2", "obs1", "obs2", "adf", "adf_ext", "squawk", "mode_c"]
        d = {k: getattr(self, k) for k in keys}
        d["tanks"] = {str(k): v for k, v in self.tanks.items()}
        d["utc"] = self.utc.isoformat()
        return d

    def restore(self, d):
        for k, v in d.items():
            if k == "tanks":
                self.tanks = {int(t): lvl for t, lvl in v.items()}
            elif k == "utc":
                self.utc = datetime.datetime.fromisoformat(v)
            else:
                setattr(self, k, v)


# ---------------------------------------------------------------- the offset file

class OffsetFile:
    def __init__(self, path):
        self.path = path
        os.makedirs(os.path.dirname(os.path.abspath(path)), exist_ok=True)
        self.fd = os.open(path, os.O_RDWR | os.O_CREAT, 0o644)
        fcntl.lockf(self.fd, fcntl.LOCK_EX, FILE_SIZE, 0)
        try:
            os.ftruncate(self.fd, 0)
            os.ftruncate(self.fd, FILE_SIZE)
        finally:
            fcntl.lockf(self.fd, fcntl.LOCK_UN, FILE_SIZE, 0)

    def __enter__(self):
        fcntl.lockf(self.fd, fcntl.LOCK_EX, FILE_SIZE, 0)
        return self

    def __exit__(self, *exc):
        fcntl.lockf(self.fd, fcntl.LOCK_UN, FILE_SIZE, 0)

    def read_space(self):
        return bytearray(os.pread(self.fd, SPACE_SIZE, 0).ljust(SPACE_SIZE, b"\0"))

    def write_space(self, image):
        os.pwrite(self.fd, bytes(image), 0)

    def take_journal(self):
        used, dropped = struct.unpack("<ii", os.pread(self.fd, 8, JOURNAL_HEADER).ljust(8, b"\0"))
        records = []
        if used > 0:
            data = os.pread(self.fd, used, JOURNAL_START)
            pos = 0
            while pos + 4 <= len(data):
                off, size = struct.unpack_from("<HH", data, pos)
                records.append((off, bytes(data[pos + 4:pos + 4 + size])))
                pos += 4 + size
        if used or dropped:
            os.pwrite(self.fd, struct.pack("<ii", 0, 0), JOURNAL_HEADER)
        return records, dropped


def put(image, fmt, off, value):
    struct.pack_into("<" + fmt, image, off, value)


def put_str(image, off, size, text):
    raw = text.encode("ascii", "replace")[:size - 1]
    image[off:off + size] = raw.ljust(size, b"\0")


def get_str(image, off, size):
    raw = bytes(image[off:off + size])
    return raw.split(b"\0", 1)[0].decode("ascii", "replace")


def i32(x):
    x = int(round(x))
    return max(-2 ** 31, min(2 ** 31 - 1, x))


def i16(x):
    x = int(round(x))
    return max(-32768, min(32767, x))


class Runner:
    def __init__(self, args):
        self.args = args
        self.sim = Sim(args)
        self.file = OffsetFile(args.offsets)
        self.pid_path = args.offsets + ".pid"
        self.state = args.state
        self.fs_dir = os.path.join(self.state, "FSX")
        self.aircraft = AIRCRAFT[args.aircraft]
        self.air_path = os.path.join(self.fs_dir, "SimObjects", "Airplanes", self.aircraft["folder"], self.aircraft["air"])
        self.flights_dir = os.path.join(self.state, "Flights")
        self.lvar_request = None
        self.pending_exit = None
        self.write_installation()

    def write_installation(self):
        os.makedirs(os.path.dirname(self.air_path), exist_ok=True)
        os.makedirs(self.flights_dir, exist_ok=True)
        open(os.path.join(self.fs_dir, "fsx.exe"), "wb").close()
        ac = self.aircraft
        with open(self.air_path, "wb") as f:
            f.write(("fenviRex stand-in .air file for the FSX %s\0" % ac["title"]).encode("ascii"))
        stations = "".join("station_load.%d = %.0f, %.1f, 0.0, 0.0 ; %s\n" % (i, w, 30.0 - 12.0 * i, n)
                           for i, (n, w) in enumerate(ac["payload"]))
        engines = "".join("engine.%d = -2.0, %.1f, -3.0\n" % (i, -40.0 + 80.0 * i / max(1, ac["engines"] - 1))
                          for i in range(ac["engines"]))
        fuel_names = ["Center1", "LeftMain", "LeftAux", "LeftTip", "RightMain", "RightAux", "RightTip", "Center2",
                      "Center3", "External1", "External2"]
        fuel = "".join("%s = -4.0, 0.0, -1.0, %.1f, 0.0\n" % (fuel_names[t], gal) for t, (gal, _) in sorted(ac["tanks"].items()))
        cfg = os.path.join(os.path.dirname(self.air_path), "aircraft.cfg")
        with open(cfg, "w", newline="\r\n") as f:
            f.write("""[fltsim.0]
title=%(title)s
sim=%(sim)s
model=
panel=
sound=
texture=
atc_airline=fenviRex
atc_id=%(tail)s
ui_manufacturer=Boeing
ui_type=%(ui_type)s

[General]
atc_type=BOEING
atc_model=%(model)s
editable=1
performance=Stand-in aircraft of the fenviRex FSX simulator
category=airplane

[WEIGHT_AND_BALANCE]
max_gross_weight = %(mgw).0f
empty_weight = %(empty).0f
reference_datum_position = 0.0, 0.0, 0.0
empty_weight_CG_position = -2.0, 0.0, 0.0
max_number_of_stations = %(nstations)d
%(stations)s
[exits]
number_of_exits = 3
exit.0 = 0.4, 33.0, -6.0, 2.5, 0 ; Main door
exit.1 = 0.4, 20.0, 5.0, -2.0, 1 ; Forward cargo
exit.2 = 0.4, -30.0, 5.0, -2.0, 1 ; Aft cargo

[jet_engine]
engine_type = 1
%(engines)s
[TurbineEngineData]
fuel_flow_gain = 0.002
afterburner_available = 0

[fuel]
%(fuel)sfuel_type = 2
""" % dict(ac, sim=os.path.splitext(ac["air"])[0], nstations=len(ac["payload"]), stations=stations,
           engines=engines, fuel=fuel))
        log("installation at %s, aircraft %s" % (self.fs_dir, self.air_path))

    # ---- client writes
    def apply_journal(self, image, records, dropped):
        sim = self.sim
        if dropped:
            log("journal overflow: %d client writes were lost" % dropped, sim)
        time_written = False
        for i, (off, data) in enumerate(records):
            size = len(data)
            val = int.from_bytes(data, "little", signed=True)
            if off == 0x3110 and size == 8:
                ctl, param = struct.unpack("<ii", data)
                self.control(ctl, param)
            elif off == 0x0262:
                sim.paused = bool(val)
                log("client %s the simulation" % ("pauses" if sim.paused else "resumes"), sim)
            elif off == 0x0C1A:
                rate = (val / 256.0) if val >= 64 else float(max(val, 1))
                log("client sets sim rate %gx (was %gx)" % (rate, sim.sim_rate), sim)
                sim.sim_rate = rate
            elif off == 0x05DC:
                sim.slew = bool(val)
                log("client turns slew %s" % ("on" if sim.slew else "off"), sim)
            elif off in [t[1] for t in TANKS] and size == 4:
                idx = [t[1] for t in TANKS].index(off)
                if idx in sim.capacity:
                    sim.tanks[idx] = max(0.0, min(1.0, val / FULL_LEVEL))
                    log("client sets %s tank to %.1f%% (%.0f lb), total fuel %.0f lb" % (
                        TANKS[idx][0], sim.tanks[idx] * 100, sim.tanks[idx] * sim.capacity[idx] * LB_PER_GAL, sim.fuel_lb), sim)
                else:
                    log("client writes %s tank level %d, but this aircraft has no such tank" % (TANKS[idx][0], val), sim)
            elif PAYLOAD_BASE <= off < PAYLOAD_BASE + PAYLOAD_STRIDE * len(sim.payload) and (off - PAYLOAD_BASE) % PAYLOAD_STRIDE == 0 and size == 8:
                idx = (off - PAYLOAD_BASE) // PAYLOAD_STRIDE
                weight = struct.unpack("<d", data)[0]
                log("client sets payload station %d '%s' to %.1f lb (was %.1f), ZFW %.0f lb" % (
                    idx + 1, sim.payload[idx][0], weight, sim.payload[idx][1],
                    sim.zfw - sim.payload[idx][1] + weight), sim)
                sim.payload[idx][1] = max(0.0, weight)
            elif off in FAILURES:
                if val:
                    sim.failures.add(FAILURES[off])
                    log("FAILURE: %s" % FAILURES[off], sim)
                else:
                    sim.failures.discard(FAILURES[off])
                    log("repaired: %s" % FAILURES[off], sim)
            elif off == 0x0B6B:
                sim.engine_failed = val & 0x0F
                for e in range(len(sim.engines)):
                    if val & (1 << e):
                        log("FAILURE: engine %d" % (e + 1), sim)
            elif off == 0x32F8:
                sim.failure_bits = val & 0xFF
                names = [n for b, n in CONTROL_FAILURES.items() if val & b]
                log("FAILURE: %s" % (", ".join(names) or "none (controls repaired)"), sim)
            elif off in (0x0890, 0x0892) or 0x0890 <= off < 0x0890 + 4 * 0x98 and (off - 0x0890) % 0x98 in (0, 2):
                log("client zeroes engine %d fuel flow (0x%04X)" % ((off - 0x0890) // 0x98 + 1, off), sim)
            elif 0x3590 <= off < 0x35A0:
                log("client zeroes engine %d fuel flow (0x%04X)" % ((off - 0x3590) // 4 + 1, off), sim)
            elif off == 0x0830:
                sim.crash_detect = val
                log("client turns crash detection %s" % ("on" if val else "off"), sim)
            elif off == 0x31F0:
                if sim.pushback and val == 3:
                    log("client stops the pushback", sim)
                else:
                    log("client writes pushback state %d" % val, sim)
            elif off in (0x0BC4, 0x0BC6):
                log("client sets %s toe brake to %d" % ("left" if off == 0x0BC4 else "right", val), sim)
            elif off == 0x034E:
                sim.com1 = val & 0xFFFF
                log("client tunes COM1 %.3f" % bcd_to_freq(sim.com1), sim)
            elif off == 0x3118:
                sim.com2 = val & 0xFFFF
                log("client tunes COM2 %.3f" % bcd_to_freq(sim.com2), sim)
            elif off == 0x0350:
                sim.nav1 = val & 0xFFFF
                log("client tunes NAV1 %.2f" % bcd_to_freq(sim.nav1), sim)
            elif off == 0x0352:
                sim.nav2 = val & 0xFFFF
                log("client tunes NAV2 %.2f" % bcd_to_freq(sim.nav2), sim)
            elif off == 0x0C4E:
                sim.obs1 = val
                log("client sets NAV1 course %03d" % val, sim)
            elif off == 0x0C5E:
                sim.obs2 = val
                log("client sets NAV2 course %03d" % val, sim)
            elif off == 0x034C:
                sim.adf = val & 0xFFFF
                log("client tunes ADF1 main digits %04x" % sim.adf, sim)
            elif off == 0x0356 and size == 2:
                sim.adf_ext = val & 0xFFFF
                log("client tunes ADF1 extended digits %04x" % sim.adf_ext, sim)
            elif off in (0x0388, 0x0389, 0x038A):
                pass  # radio change acknowledgements
            elif off == 0x0354:
                sim.squawk = val & 0xFFFF
                log("client sets squawk %04x" % sim.squawk, sim)
            elif off == 0x7B91:
                sim.mode_c = 1 if val else 0
                log("client sets transponder %s" % ("mode C" if val else "standby"), sim)
            elif off == 0x7B93:
                sim.ident = 18
                log("client squawks IDENT", sim)
            elif 0x023A <= off <= 0x0241:
                time_written = True
            elif off == 0x3380:
                sim.message = get_str(data, 0, size)
            elif off == 0x32FA:
                log("message on screen (%ds%s): %s" % (abs(val), ", scrolling" if val < 0 else "", sim.message), sim)
            elif off == 0x0D7C:
                self.lvar_request = val
            elif off == 0x0D80:
                name = get_str(data, 0, size)
                enc = self.lvar_request or 0
                target, fmt = enc & 0xFFFF, (enc >> 16) & 0xFFFF
                if name.startswith("::"):
                    width = {0: 8, 1: 4, 2: 4, 3: 2, 4: 1}.get(fmt, 4)
                    value = int.from_bytes(image[target:target + width], "little", signed=True)
                    log("client writes L:var %s = %d (from 0x%04X)" % (name[2:], value, target), sim)
                else:
                    log("client reads L:var %s into 0x%04X: no such gauge variable in this aircraft" % (name.lstrip(":"), target), sim)
            elif off == 0x3F04 or 0x66C0 <= off < 0x6700:
                pass  # the flight name, and L:var values (reported with their L:var request)
            elif off == 0x3F00:
                self.flight_file(get_str(image, 0x3F04, 256), val)
            else:
                log("client writes 0x%04X (%d bytes) = %s" % (off, size, data.hex()), sim)
        if self.pending_exit is not None:
            self.toggle_exit(1)
        if time_written:
            hour, minute, sec = image[0x023B], image[0x023C], image[0x023A]
            day, year = struct.unpack_from("<hh", image, 0x023E)
            try:
                sim.utc = datetime.datetime(year, 1, 1, hour, minute, sec) + datetime.timedelta(days=day - 1)
                log("client sets UTC time %s" % sim.utc.strftime("%Y-%m-%d %H:%M:%SZ"), sim)
            except ValueError:
                log("client writes an invalid UTC time (%d/%d %02d:%02d:%02d)" % (year, day, hour, minute, sec), sim)

    def toggle_exit(self, n):
        sim = self.sim
        self.pending_exit = None
        if 1 <= n <= 8:
            sim.exits ^= 1 << (n - 1)
            log("exit %d %s" % (n, "opens" if sim.exits & (1 << (n - 1)) else "closes"), sim)

    def control(self, ctl, param):
        sim = self.sim
        name = CONTROL_NAMES.get(ctl, "0x%05X" % ctl)
        if self.pending_exit is not None and KEY_SELECT_1 <= ctl <= KEY_SELECT_1 + 7:
            self.toggle_exit(ctl - KEY_SELECT_1 + 1)
            return
        if self.pending_exit is not None:
            self.toggle_exit(1)
        if ctl == KEY_PAUSE_ON:
            sim.paused = True
            log("control PAUSE_ON: paused", sim)
        elif ctl == KEY_PAUSE_OFF:
            sim.paused = False
            log("control PAUSE_OFF: running", sim)
        elif ctl == KEY_PARK_BRAKE:
            sim.park_brake = not sim.park_brake
            sim.brake_hold = 0.0
            log("control PARKING_BRAKES: parking brake %s" % ("set" if sim.park_brake else "released"), sim)
        elif ctl == KEY_AIRCRAFT_EXIT:
            self.pending_exit = param
        elif ctl == KEY_JETWAY:
            sim.jetway = not sim.jetway
            log("control TOGGLE_JETWAY: jetway %s" % ("attached" if sim.jetway else "retracted"), sim)
        elif ctl == KEY_TOGGLE_FUEL_VALVE_ALL or KEY_TOGGLE_FUEL_VALVE_ENG1 <= ctl < KEY_TOGGLE_FUEL_VALVE_ENG1 + 4:
            engines = range(len(sim.engines)) if ctl == KEY_TOGGLE_FUEL_VALVE_ALL else [ctl - KEY_TOGGLE_FUEL_VALVE_ENG1]
            for e in engines:
                if e < len(sim.engines):
                    eng = sim.engines[e]
                    eng["valve"] = not eng["valve"]
                    # An opened valve lets the crew relight an engine that should be running
                    if eng["valve"] and sim.phase not in ("GATE", "SHUTDOWN") and not (sim.engine_failed & (1 << e)):
                        eng["comb"] = 1
                    log("control %s: engine %d fuel valve %s" % (name if ctl == KEY_TOGGLE_FUEL_VALVE_ALL else "TOGGLE_FUEL_VALVE_ENG%d" % (e + 1),
                                                                 e + 1, "open" if eng["valve"] else "closed"), sim)
        elif ctl in (KEY_PANEL_ID_OPEN, KEY_PANEL_ID_CLOSE):
            log("control %s %d" % (name, param), sim)
        else:
            log("control %s parameter %d: not used by this aircraft" % (name, param), sim)

    def flight_file(self, name, command):
        sim = self.sim
        safe = "".join(c for c in name if c.isalnum() or c in " -_.") or "flight"
        path = os.path.join(self.flights_dir, safe + ".FLT.json")
        if command == 1:
            with open(path, "w") as f:
                json.dump(sim.snapshot(), f, indent=1)
            log("flight '%s' saved to %s" % (name, path), sim)
        elif command == 0:
            if not os.path.exists(path):
                log("flight '%s' cannot be loaded: %s does not exist" % (name, path), sim)
                return
            with open(path) as f:
                sim.restore(json.load(f))
            sim.reload += 1
            log("flight '%s' loaded (phase %s), aircraft reloaded (count %d)" % (name, sim.phase, sim.reload), sim)
        else:
            log("unknown flight file command %d for '%s'" % (command, name), sim)

    # ---- what the simulator shows
    def store(self, image):
        sim = self.sim
        put(image, "i", 0x3304, FSUIPC_VERSION)
        put(image, "h", 0x3308, FS_CODE_FSX)
        put(image, "H", 0x330C, 0x0003)
        put(image, "h", 0x3322, 0)
        put(image, "B", 0x3124, FSX_SUBVERSION)
        put(image, "B", 0x3364, 0)
        put(image, "B", 0x3365, 0)
        put(image, "H", 0x3402, 0)
        put_str(image, 0x3E00, 256, self.fs_dir + os.sep)
        put_str(image, 0x3C00, 256, self.air_path)
        put_str(image, 0x3D00, 256, self.aircraft["title"])
        put_str(image, 0x313C, 12, self.aircraft["tail"])
        put(image, "h", 0x32FC, sim.reload)

        put(image, "h", 0x0AF4, int(LB_PER_GAL * 256))
        put(image, "B", 0x0609, 1)
        put(image, "h", 0x0AEC, len(sim.engines))
        put(image, "i", 0x3BFC, i32(sim.zfw * 256))
        put(image, "i", 0x1334, i32(sim.max_gross * 256))
        put(image, "d", 0x30C0, sim.zfw + sim.fuel_lb)
        put(image, "d", 0x23F8, 0.22)
        for idx, (_, off) in enumerate(TANKS):
            put(image, "i", off, i32(sim.tanks.get(idx, 0.0) * FULL_LEVEL))
            put(image, "i", off + 4, sim.capacity.get(idx, 0))
        put(image, "B", 0x13FC, len(sim.payload))
        for idx, (name, weight) in enumerate(sim.payload):
            base = PAYLOAD_BASE + idx * PAYLOAD_STRIDE
            put(image, "d", base, weight)
            put_str(image, base + 32, 16, name)

        put(image, "q", 0x0560, int(sim.lat * 10001750.0 * 65536.0 * 65536.0 / 90.0))
        put(image, "q", 0x0568, int(sim.lon * 65536.0 * 65536.0 * 65536.0 * 65536.0 / 360.0))
        put(image, "d", 0x83BC, sim.lat)
        put(image, "d", 0x83C4, sim.lon)
        put(image, "q", 0x0570, int(sim.alt_ft / FT_PER_M * 4294967296.0))
        put(image, "i", 0x0020, i32(sim.ground_ft / FT_PER_M * 256))
        frac = min(1.0, distance_m(JFK_GATE[0], JFK_GATE[1], sim.lat, sim.lon) / sim.route_len)
        magvar = KJFK["magvar"] + (KBOS["magvar"] - KJFK["magvar"]) * frac
        put(image, "h", 0x02A0, i16(magvar * 65536.0 / 360.0))
        put(image, "I", 0x0580, int(sim.hdg * 4294967296.0 / 360.0) & 0xFFFFFFFF)
        put(image, "i", 0x0578, i32(-sim.pitch * 4294967296.0 / 360.0))
        put(image, "i", 0x057C, i32(-sim.bank * 4294967296.0 / 360.0))
        put(image, "h", 0x0274, 32768 // 30)
        put(image, "h", 0x11BA, 625)
        put(image, "d", 0x2ED0, 0.0 if sim.on_ground else math.radians(sim.pitch * 0.4 + 1.0))
        put(image, "i", 0x02BC, i32(sim.ias * 128))
        put(image, "i", 0x02B4, i32(sim.gs / KT_PER_MS * 65536))
        put(image, "i", 0x02C8, i32(sim.vs_fpm / FT_PER_M / 60.0 * 256))
        put(image, "i", 0x030C, i32(sim.td_vs_fpm / FT_PER_M / 60.0 * 256))
        put(image, "h", 0x11B8, i16(sim.td_g * 625))
        put(image, "H", 0x11C6, min(65535, int(sim.mach() * 20480)))
        put(image, "H", 0x30F0, sim.flaps * 256)
        put(image, "H", 0x30F4, sim.flaps * 256)
        detent = FLAP_DETENTS.index(sim.flaps) if sim.flaps in FLAP_DETENTS else 0
        put(image, "i", 0x0BDC, int(detent * 16383 / (len(FLAP_DETENTS) - 1)))
        put(image, "i", 0x0BD0, sim.spoilers)
        put(image, "i", 0x0BE8, 16383 if sim.gear_down else 0)
        put(image, "h", 0x0C1A, i16(sim.sim_rate * 256))
        put(image, "h", 0x0264, 1 if sim.paused else 0)
        put(image, "h", 0x0262, 1 if sim.paused else 0)
        put(image, "h", 0x05DC, 1 if sim.slew else 0)
        put(image, "i", 0x0628, 0)
        put(image, "B", 0x8320, 1)
        put(image, "i", 0x31F0, 0 if sim.pushback else 3)
        put(image, "B", 0x036C, 0)
        put(image, "B", 0x036D, 1 if sim.ias > 340 else 0)
        put(image, "h", 0x0840, 0)
        ap = sim.ap
        put(image, "i", 0x07BC, ap["master"])
        put(image, "i", 0x07C4, ap["nav"])
        put(image, "i", 0x132C, ap["gps"])
        put(image, "i", 0x0800, ap["apr"])
        put(image, "i", 0x07DC, ap["ias"])
        put(image, "i", 0x07E4, ap["mach"])
        put(image, "i", 0x07C8, ap["hdg"])
        put(image, "i", 0x07D0, ap["alt"])
        put(image, "h", 0x0366, 1 if sim.on_ground else 0)
        put(image, "h", 0x0BC8, 32767 if sim.park_brake else 0)
        put(image, "h", 0x0E90, 8)
        put(image, "H", 0x0E92, int(270 * 65536 / 360))
        put(image, "h", 0x0EEE, 300)
        put(image, "h", 0x0E8A, 1000)
        put(image, "h", 0x0E8C, i16(sim.temp_c() * 256))
        put(image, "h", 0x0EA4, 1200)
        put(image, "H", 0x0EA6, 16383)
        put(image, "h", 0x0D0C, sim.lights)
        put(image, "h", 0x05D8, 0)
        put(image, "B", 0x7B91, sim.mode_c)
        put(image, "B", 0x7B93, 1 if sim.ident > 0 else 0)
        put(image, "h", 0x0354, sim.squawk)
        put(image, "h", 0x0356, sim.adf_ext)
        put(image, "h", 0x034C, sim.adf)
        put(image, "h", 0x034E, sim.com1)
        put(image, "h", 0x3118, sim.com2)
        put(image, "h", 0x0350, sim.nav1)
        put(image, "h", 0x0352, sim.nav2)
        put(image, "h", 0x0C4E, sim.obs1)
        put(image, "h", 0x0C5E, sim.obs2)
        utc = sim.utc
        put(image, "B", 0x023A, utc.second)
        put(image, "B", 0x023B, utc.hour)
        put(image, "B", 0x023C, utc.minute)
        put(image, "h", 0x023E, utc.timetuple().tm_yday)
        put(image, "h", 0x0240, utc.year)
        put(image, "h", 0x0246, 300)
        put(image, "i", 0x3324, i32(sim.alt_ft))
        put(image, "h", 0x0C18, 0)
        put(image, "d", 0x28C8, 2116.22 * (1.0 - 6.8756e-6 * max(0.0, sim.alt_ft)) ** 5.2559)
        put(image, "i", 0x024C, 1800000)
        put(image, "B", 0x7B81, 0)
        put(image, "B", 0x3367, sim.exits)
        put(image, "B", 0x0B6B, sim.engine_failed)
        put(image, "B", 0x32F8, sim.failure_bits)
        for e, eng in enumerate(sim.engines):
            put(image, "h", 0x0894 + 0x98 * e, eng["comb"])
            put(image, "h", 0x088C + 0x98 * e, eng["thr"])
            put(image, "d", 0x0918 + 0x98 * e, eng["ff"])
            put(image, "d", 0x2000 + 0x100 * e, eng["n1"])
            put(image, "d", 0x2008 + 0x100 * e, eng["n2"])
            put(image, "d", 0x207C + 0x100 * e, eng["rev"])

    def status(self):
        sim = self.sim
        log("%-12s %9.5f %10.5f alt %6.0f ft agl %6.0f gs %3.0f kt ias %3.0f vs %+5.0f hdg %03.0f fuel %6.0f lb zfw %6.0f%s%s" % (
            sim.phase, sim.lat, sim.lon, sim.alt_ft, max(0.0, sim.agl_ft), sim.gs, sim.ias, sim.vs_fpm, sim.hdg,
            sim.fuel_lb, sim.zfw, " PAUSED" if sim.paused else "", (" x%g" % sim.sim_rate) if sim.sim_rate != 1 else ""), sim)

    def run(self):
        args = self.args
        sim = self.sim
        if args.start != "GATE":
            target = PHASES.index(args.start)
            while PHASES.index(sim.phase) < target:
                sim.step(1.0)
            log("started in phase %s" % sim.phase, sim)
        with self.file:
            image = self.file.read_space()
            self.store(image)
            self.file.write_space(image)
        with open(self.pid_path + ".tmp", "w") as f:
            f.write(str(os.getpid()))
        os.replace(self.pid_path + ".tmp", self.pid_path)
        log("FSX with FSUIPC v4.974b running, offsets in %s, pid %d, x%g time" % (args.offsets, os.getpid(), args.speed), sim)
        self.status()

        last = time.monotonic()
        next_status = last + args.status
        while True:
            time.sleep(args.tick)
            now = time.monotonic()
            wall = now - last
            last = now
            with self.file:
                image = self.file.read_space()
                records, dropped = self.file.take_journal()
                self.apply_journal(image, records, dropped)
                if not sim.paused and not sim.slew:
                    sim.step(wall * args.speed * sim.sim_rate)
                if sim.ident > 0:
                    sim.ident = max(0, sim.ident - wall)
                self.store(image)
                self.file.write_space(image)
            if args.status > 0 and now >= next_status:
                next_status = now + args.status
                self.status()

    def close(self):
        try:
            os.remove(self.pid_path)
        except OSError:
            pass


def main():
    tmp = os.environ.get("TMPDIR") or "/tmp"
    default_offsets = os.environ.get("FSUIPC_OFFSETS") or os.path.join(tmp, "fsuipc", "offsets.bin")
    ap = argparse.ArgumentParser(description="Stand-in FSX + FSUIPC 4 simulator flying KJFK-KBOS into an FSUIPC offset file.")
    ap.add_argument("--offsets", default=default_offsets, help="offset file (default: $FSUIPC_OFFSETS or <tmp>/fsuipc/offsets.bin)")
    ap.add_argument("--state", default=None, help="state folder for the FSX installation and saved flights (default: <offset folder>/fsxsim)")
    ap.add_argument("--speed", type=float, default=1.0, help="time compression of the flight, hidden from the client (default 1)")
    ap.add_argument("--gate-wait", type=float, default=120.0, help="simulated seconds at the gate before engine start (default 120)")
    ap.add_argument("--aircraft", default="b738", choices=sorted(AIRCRAFT), help="aircraft: FSX 737-800 (default), Level-D 767 or iFly 747")
    ap.add_argument("--cruise", type=float, default=24000.0, help="cruise altitude in feet (default 24000)")
    ap.add_argument("--start", default="gate", choices=sorted(START_PHASES), help="phase to start in (default gate)")
    ap.add_argument("--utc", default=None, help="start UTC time, ISO format (default now)")
    ap.add_argument("--tick", type=float, default=0.1, help="wall seconds between updates (default 0.1)")
    ap.add_argument("--status", type=float, default=10.0, help="wall seconds between status lines, 0 for none (default 10)")
    args = ap.parse_args()
    args.offsets = os.path.abspath(args.offsets)
    args.state = os.path.abspath(args.state or os.path.join(os.path.dirname(args.offsets), "fsxsim"))
    args.start = START_PHASES[args.start]
    args.utc = datetime.datetime.fromisoformat(args.utc) if args.utc else datetime.datetime.utcnow().replace(microsecond=0)

    runner = Runner(args)

    def stop(signum, frame):
        raise SystemExit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    try:
        runner.run()
    finally:
        runner.close()
        log("simulator closed")


if __name__ == "__main__":
    main()
