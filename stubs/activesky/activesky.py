#!/usr/bin/env python3
# Stand-in for ActiveSky, the weather program fenviRex reads when it is there (src/ActiveSky.cs):
#  - its weather snapshot file, current_wx_snapshot.txt, one "ICAO::METAR::TAF::" line an airport,
#    written into ActiveSky's weather folder and rewritten every minute as ActiveSky does (the
#    client ignores a snapshot older than two hours); removed again when this stand-in stops;
#  - its local API on http://localhost:19285/ActiveSky/API/: GetMode answers "Live", and
#    GetActiveRunwaysAt?ICAO=&timeoffset= answers one line of runway records separated by commas,
#    each "ICAO=..;Airport=..;Runway=..;Departure=1;Arrival=1;Flow=..;HasILS=1;IlsIdent=..;IlsFreq=..".
# The weather, airports and runways are those of the web server stand-in (stubs/server/data.json);
# active runways are those with a headwind from the METAR wind (calm or variable: west flow), at
# any time offset.
#   python3 stubs/activesky/activesky.py [--version asn|as16|asp3d] [--folder DIR] [--port 19285]
# The folder defaults to the one fenviRex looks in for that version (the ASNData, AS16Data or
# ASP3DData setting's default: <ApplicationData>/HiFi/{ASN,AS16,AS_P3D}/Weather).
# Python 3 standard library only.
import argparse
import json
import math
import os
import re
import signal
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
SNAPSHOT = "current_wx_snapshot.txt"
FOLDERS = {"asn": "ASN", "as16": "AS16", "asp3d": "AS_P3D"}
WIND = re.compile(r"\b(\d{3}|VRB)(\d{2,3})(?:G\d{2,3})?KT\b")


def clean(text):
    return re.sub(r"[,;|&=]", " ", str(text)).strip()


def active_runways(data, icao):
    texts = data["wx"].get(icao, [])
    m = WIND.search(texts[0]) if texts else None
    calm = not m or m.group(1) == "VRB" or int(m.group(2)) < 3
    wind = 270 if calm else int(m.group(1))
    flow = "calm" if calm else "%03d/%d" % (wind, int(m.group(2)))
    name = clean(next((a["name"] for a in data["airports"] if a["icao"] == icao), icao))
    out = []
    for r in data["runways"].get(icao, []):
        if math.cos(math.radians(r["hdg"] - wind)) <= 0:
            continue
        freq = r.get("freq")
        ils = "HasILS=1;IlsIdent=I%s;IlsFreq=%.2f" % (r["code"], int(freq) / 1000.0) if freq else "HasILS=0"
        out.append("ICAO=%s;Airport=%s;Runway=%s;Departure=1;Arrival=1;Flow=%s;%s" % (icao, name, r["code"], flow, ils))
    return ",".join(out)


def write_snapshot(data, path):
    lines = ["%s::%s::%s::" % (icao, t[0], t[1] if len(t) > 1 else "") for icao, t in sorted(data["wx"].items())]
    tmp = path + ".tmp"
    with open(tmp, "w") as f:
        f.write("\r\n".join(lines) + "\r\n")
    os.replace(tmp, path)


class Handler(BaseHTTPRequestHandler):
    data = None

    def do_GET(self):
        url = urlsplit(self.path)
        q = {k.lower(): v[0] for k, v in parse_qs(url.query).items()}
        if url.path == "/ActiveSky/API/GetMode":
            body, status = "Live", 200
        elif url.path == "/ActiveSky/API/GetActiveRunwaysAt" and q.get("icao"):
            body, status = active_runways(self.data, q["icao"].upper()), 200
        else:
            body, status = "not found", 404
        raw = (body + "\r\n").encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)
        print("GET %s %d" % (self.path, status), flush=True)

    def log_message(self, fmt, *args):
        pass


def main():
    p = argparse.ArgumentParser(description="ActiveSky stand-in")
    p.add_argument("--version", choices=sorted(FOLDERS), default="as16")
    p.add_argument("--folder", help="ActiveSky weather folder to write the snapshot into")
    p.add_argument("--port", type=int, default=19285)
    p.add_argument("--data", default=os.path.join(HERE, "..", "server", "data.json"))
    a = p.parse_args()
    with open(a.data) as f:
        Handler.data = json.load(f)
    appdata = os.environ.get("XDG_CONFIG_HOME") or os.path.join(os.path.expanduser("~"), ".config")
    folder = a.folder or os.path.join(appdata, "HiFi", FOLDERS[a.version], "Weather")
    os.makedirs(folder, exist_ok=True)
    snap = os.path.join(folder, SNAPSHOT)

    server = ThreadingHTTPServer(("127.0.0.1", a.port), Handler)
    stop = threading.Event()

    def refresh():
        while not stop.is_set():
            write_snapshot(Handler.data, snap)
            stop.wait(60)

    def quit(signum, frame):
        stop.set()
        threading.Thread(target=server.shutdown).start()

    signal.signal(signal.SIGTERM, quit)
    signal.signal(signal.SIGINT, quit)
    threading.Thread(target=refresh, daemon=True).start()
    print("ActiveSky stand-in: API on 127.0.0.1:%d, snapshot %s" % (a.port, snap), flush=True)
    try:
        server.serve_forever()
    finally:
        stop.set()
        server.server_close()
        try:
            os.remove(snap)
        except OSError:
            pass


if __name__ == "__main__":
    sys.exit(main())
