#!/usr/bin/env python3
# Stand-in for the fenviRex web server (https://{HTTPServer}/*.ws) that the client talks to.
# It answers every endpoint the client calls from data.json beside it and from what it is sent:
# filed flights, position reports and error reports are kept in memory (and written to
# state.json in the state folder for inspection; every start begins empty).
# The licence side refuses: /keygen.ws and /register.ws never issue a key, and /acctcheck.ws
# answers "unpaid" unless a loopback call to POST /stub/paid?value=true has set it paid.
# Standard library only; the TLS certificate is made at start with the `openssl` command.
import argparse
import base64
import gzip
import html
import json
import os
import re
import signal
import socket
import ssl
import subprocess
import sys
import tempfile
import threading
import time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape, quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
MAX_POSITIONS = 5000  # position reports kept per flight


class Store:
    """The data the server holds (data.json) and what it has been sent."""

    def __init__(self, data, state_dir):
        self.data = data
        self.airports = {a["icao"]: a for a in data["airports"]}
        self.equipment = {e["icao"]: e for e in data["equipment"]}
        self.vas = {str(v["id"]): v for v in data["vas"]}
        self.lock = threading.Lock()
        self.state_file = os.path.join(state_dir, "state.json")
        self.flights = []     # filed flights, id = index + 1
        self.positions = {}   # client flight id -> list of position reports
        self.errors = []      # error reports
        self.paid = False
        self.update = json.loads(json.dumps(data["update"]))

    def save(self):
        # Called with the lock held.
        state = {"paid": self.paid, "update": self.update, "flights": self.flights,
                 "positions": self.positions, "errors": self.errors}
        tmp = self.state_file + ".tmp"
        with open(tmp, "w") as f:
            json.dump(state, f, indent=1)
        os.replace(tmp, self.state_file)

    def snapshot(self):
        with self.lock:
            return {"paid": self.paid, "update": self.update, "flights": self.flights,
                    "positions": {k: len(v) for k, v in self.positions.items()},
                    "errors": self.errors}


class BadRequest(Exception):
    pass


def parse_flight_xml(form):
    """Decodes the xml64 form field (base64, gzip when compressed=true) into an XML element."""
    raw = form.get("xml64", "")
    if not raw:
        raise BadRequest("missing xml64")
    try:
        blob = base64.b64decode(raw, validate=True)
        if form.get("compressed", "false").lower() == "true":
            blob = gzip.decompress(blob)
        text = blob.decode("utf-8").lstrip("\ufeff")
        # The client writes the XML through a StringWriter, so its declaration says utf-16
        # although the bytes are UTF-8: drop the declaration and parse the text.
        text = re.sub(r"^\s*<\?xml[^>]*\?>", "", text)
        root = ET.fromstring(text)
    except (ValueError, OSError, EOFError, UnicodeDecodeError, ET.ParseError) as e:
        raise BadRequest("cannot read flight data - %s" % e)
    if root.tag != "flight":
        raise BadRequest("root element is <%s>, not <flight>" % root.tag)
    return root


def child(elem, name, default=""):
    if elem is None:
        return default
    c = elem.find(name)
    return default if c is None or c.text is None else c.text.strip()


def position_record(p):
    rec = {k: child(p, k) for k in ("lat", "lon", "msl", "agl", "hdg", "gSpeed", "aSpeed",
                                     "vSpeed", "phase", "fuel", "date", "simDate")}
    if p.get("id"):
        rec["id"] = p.get("id")
    return rec


def basic_user(header):
    """The user name from an Authorization: Basic header, or ''."""
    if not header:
        return ""
    parts = header.split(None, 1)
    if len(parts) != 2 or parts[0].lower() != "basic":
        return ""
    try:
        return base64.b64decode(parts[1]).decode("utf-8", "replace").split(":", 1)[0]
    except ValueError:
        return ""


def to_int(value, name):
    try:
        return int(value)
    except (TypeError, ValueError):
        raise BadRequest("%s must be a number" % name)


def make_cert(state_dir, days=365):
    """Makes a self-signed certificate for localhost unless a usable one exists."""
    cert = os.path.join(state_dir, "cert.pem")
    key = os.path.join(state_dir, "key.pem")
    if os.path.exists(cert) and os.path.exists(key):
        ok = subprocess.run(["openssl", "x509", "-checkend", "86400", "-noout", "-in", cert],
                            stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL).returncode == 0
        if ok:
            return cert, key
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-sha256",
                    "-days", str(days), "-keyout", key, "-out", cert,
                    # The OU makes each certificate's subject (and so its name in Mono's store) new.
                    "-subj", "/O=fenviRex stand-in server/OU=made %d/CN=localhost" % time.time(),
                    "-addext", "subjectAltName=DNS:localhost,IP:127.0.0.1,IP:::1"],
                   check=True, stdout=subprocess.DEVNULL, stderr=subprocess.PIPE)
    os.chmod(key, 0o600)
    return cert, key


def trust_cert(cert):
    """Adds the certificate to Mono's per-user trust store (cert-sync, from mono-devel)."""
    subprocess.run(["cert-sync", "--quiet", "--user", cert], check=True)


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "fenviRexStub/1.0"
    timeout = 60
    store = None  # set in main

    # ---- plumbing ----
    def setup(self):
        self.request.settimeout(self.timeout)
        self.request.do_handshake()
        super().setup()

    def log_request(self, code="-", size="-"):
        print("%s %s %s" % (self.command, self.path, code), flush=True)

    def log_message(self, fmt, *args):
        pass

    def reply(self, status, body="", ctype="text/plain; charset=utf-8", headers=None):
        data = body.encode("utf-8") if isinstance(body, str) else body
        self.send_response(status)
        for k, v in (headers or {}).items():
            self.send_header(k, v)
        if status != 304:
            self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", "0" if status == 304 else str(len(data)))
        self.end_headers()
        if status != 304 and self.command != "HEAD":
            self.wfile.write(data)

    def xml(self, root_text):
        self.reply(200, '<?xml version="1.0" encoding="UTF-8"?>\n' + root_text, "text/xml; charset=utf-8")

    def read_form(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length) if length > 0 else b""
        return {k: v[0] for k, v in parse_qs(body.decode("utf-8", "replace"), keep_blank_values=True).items()}

    def loopback(self):
        return self.client_address[0] in ("127.0.0.1", "::1", "::ffff:127.0.0.1")

    def dispatch(self, method):
        url = urlsplit(self.path)
        # The position update URL gets a second '?' when more parameters are added; keep the first.
        self.query = {k: v[0] for k, v in parse_qs(url.query.replace("?", "&"), keep_blank_values=True).items()}
        self.form = self.read_form() if method == "POST" else {}
        self.user = basic_user(self.headers.get("Authorization"))
        route = ROUTES.get((method, url.path))
        try:
            if route is None:
                if any(p == url.path for (_, p) in ROUTES):
                    self.reply(405, "method not allowed\n")
                else:
                    self.reply(404, "not found\n")
                return
            route(self)
        except BadRequest as e:
            self.reply(400, "Error: %s\n" % e)

    def do_GET(self):
        self.dispatch("GET")

    def do_POST(self):
        self.dispatch("POST")

    def param(self, name, default=""):
        return self.form.get(name, self.query.get(name, default))

    # ---- data ----
    def dataupd(self):
        st = self.store
        out = ["<data>"]
        for a in st.data["airports"]:
            attrs = 'icao=%s lat="%s" lon="%s" maxRunwayLength="%d" minRunwayLength="%d" pavedRunway="%s" utcOffset="%d"' % (
                quoteattr(a["icao"]), a["lat"], a["lon"], a["maxRunwayLength"], a["minRunwayLength"],
                "true" if a["pavedRunway"] else "false", a["utcOffset"])
            if a.get("iata"):
                attrs += " iata=%s" % quoteattr(a["iata"])
            out.append("<airport %s>%s</airport>" % (attrs, escape(a["name"])))
        for e in st.data["equipment"]:
            out.append('<eq icao=%s name=%s maker=%s highPerformance="%s"/>' % (
                quoteattr(e["icao"]), quoteattr(e["name"]), quoteattr(e["maker"]),
                "true" if e["highPerformance"] else "false"))
        out.append("</data>")
        self.xml("\n".join(out))

    def va_list(self):
        out = ["<vas>"]
        for v in self.store.data["vas"]:
            kids = "".join("<eq code=%s/>" % quoteattr(c) for c in v["eq"])
            kids += "".join("<airport icao=%s/>" % quoteattr(c) for c in v["airports"])
            out.append('<va id="%d" userID=%s>%s%s</va>' % (v["id"], quoteattr(v["userID"]), escape(v["name"]), kids))
        out.append("</vas>")
        self.xml("\n".join(out))

    def wx(self):
        codes = [c.strip().upper() for c in self.param("codes").split(",") if c.strip()]
        out = ["<wxdata>"]
        for code in codes:
            texts = self.store.data["wx"].get(code)
            if not texts:
                continue
            for kind, text in zip(("metar", "taf"), texts):
                out.append('<wx type="%s" icao=%s>%s</wx>' % (kind, quoteattr(code), escape(text)))
        out.append("</wxdata>")
        self.xml("\n".join(out))

    def navaid(self):
        code = self.param("code").strip().upper()
        found = [n for n in self.store.data["navaids"] if n["code"] == code]
        if not found:
            self.reply(404, "Unknown navaid %s\n" % code)
            return
        lat, lng = self.param("lat"), self.param("lng")
        if lat and lng:
            try:
                la, lo = float(lat), float(lng)
            except ValueError:
                raise BadRequest("bad lat/lng")
            found.sort(key=lambda n: (n["lat"] - la) ** 2 + ((n["lng"] - lo) * 0.7) ** 2)
        n = found[0]
        self.xml('<navaid code=%s type="%d" lat="%s" lng="%s" freq=%s>%s</navaid>' % (
            quoteattr(n["code"]), n["type"], n["lat"], n["lng"], quoteattr(n["freq"]), escape(n["name"])))

    def runway(self):
        icao = self.param("airport").strip().upper()
        code = self.param("code").strip().upper()
        if re.match(r"^\d[LCR]?$", code):
            code = "0" + code
        for r in self.store.data["runways"].get(icao, []):
            if r["code"] == code:
                self.xml('<runway airport=%s code=%s lat="%s" lng="%s" length="%d" freq=%s hdg="%d" sfc=%s/>' % (
                    quoteattr(icao), quoteattr(r["code"]), r["lat"], r["lng"], r["length"],
                    quoteattr(r.get("freq", "")), r["hdg"], quoteattr(r["sfc"])))
                return
        self.reply(404, "Unknown runway %s/%s\n" % (icao, code))

    def airac(self):
        self.reply(200, self.store.data["airac"] + "\n")

    # ---- flights ----
    def last_airport(self):
        st = self.store
        with st.lock:
            mine = [f for f in st.flights if f["user"] == self.user] or st.flights
            code = mine[-1]["airportA"] if mine else st.data["defaultLastAirport"]
        self.reply(200, code)  # bare code, no newline: the client looks it up as it is

    def flight_submit(self):
        st = self.store
        root = parse_flight_xml(self.form)
        info = root.find("info")
        if info is None:
            raise BadRequest("no <info> element")
        f = {k: child(info, k) for k in ("callsign", "equipment", "airportD", "airportA", "airportL",
                                          "route", "remarks", "network", "type", "va", "pax",
                                          "takeoffTime", "landingTime", "landingVSpeed", "gateTime")}
        for k in ("airportD", "airportA"):
            if f[k].upper() not in st.airports:
                raise BadRequest("unknown airport %r" % f[k])
            f[k] = f[k].upper()
        if f["equipment"] not in st.equipment:
            raise BadRequest("unknown equipment %r" % f["equipment"])
        va = st.vas.get(f["va"]) if f["va"] else None
        if f["va"] and va is None:
            raise BadRequest("unknown virtual airline %r" % f["va"])
        positions = root.find("positions")
        f["clientID"] = root.get("id", "")
        f["clientVersion"] = "%s.%s" % (root.get("version", "?"), root.get("build", "?"))
        f["positionCount"] = 0 if positions is None else len(positions.findall("position"))
        f["user"] = self.user
        f["filed"] = time.strftime("%Y-%m-%d %H:%M:%SZ", time.gmtime())
        with st.lock:
            st.flights.append(f)
            f["id"] = len(st.flights)
            st.save()
        out = '<flight id="%d">' % f["id"]
        if va is not None and va.get("submit") != "none":
            out += "<va>%s</va>" % escape(va["name"])
            if va.get("submit") == "auto":
                host = self.headers.get("Host", "localhost")
                out += "<vaURL>%s</vaURL>" % escape("https://%s/flight.do?id=%d&va=%d" % (host, f["id"], va["id"]))
        self.xml(out + "</flight>")

    def position_update(self):
        st = self.store
        fid = self.query.get("id", "")
        if not fid:
            raise BadRequest("missing flight id")
        root = parse_flight_xml(self.form)
        found = root.findall("positions/position")
        if not found:
            raise BadRequest("no <position> element")
        recs = [position_record(p) for p in found]
        with st.lock:
            kept = st.positions.setdefault(fid, [])
            kept.extend(recs)
            del kept[:-MAX_POSITIONS]
            st.save()
        self.reply(200, "OK\n")

    def flight_page(self):
        st = self.store
        fid = self.query.get("id", "")
        with st.lock:
            f = st.flights[int(fid) - 1] if fid.isdigit() and 0 < int(fid) <= len(st.flights) else None
            live = list(st.positions.get(f["clientID"], [])) if f else []
        if f is None:
            self.reply(404, "<html><body><h1>No flight %s</h1></body></html>" % html.escape(fid),
                       "text/html; charset=utf-8")
            return

        def ap(code):
            a = st.airports.get(code)
            return "%s (%s)" % (a["name"], code) if a else code
        rows = [("Flight", f["id"]), ("Pilot", f["user"] or "-"), ("Callsign", f["callsign"]),
                ("Equipment", "%s (%s)" % (st.equipment[f["equipment"]]["name"], f["equipment"])),
                ("Departure", ap(f["airportD"])), ("Arrival", ap(f["airportA"]))]
        if f["airportL"]:
            rows.append(("Alternate", ap(f["airportL"])))
        va = st.vas.get(f["va"])
        rows += [("Virtual airline", va["name"] if va else "-"), ("Route", f["route"]),
                 ("Network", f["network"]), ("Flight type", f["type"]), ("Filed", f["filed"]),
                 ("Client", f["clientVersion"]), ("Positions in report", f["positionCount"]),
                 ("Position reports received", len(live))]
        body = "".join("<tr><th>%s</th><td>%s</td></tr>" % (html.escape(k), html.escape(str(v))) for k, v in rows)
        if live:
            last = live[-1]
            body += "<tr><th>Last reported position</th><td>%s %s, %s ft</td></tr>" % (
                html.escape(last["lat"]), html.escape(last["lon"]), html.escape(last["msl"]))
        title = "Flight %d - %s to %s" % (f["id"], f["airportD"], f["airportA"])
        self.reply(200, "<!DOCTYPE html><html><head><title>%s</title></head><body><h1>%s</h1><table>%s</table></body></html>\n"
                   % (title, title, body), "text/html; charset=utf-8")

    def error_report(self):
        st = self.store
        if not self.form.get("msg"):
            raise BadRequest("missing msg")
        rec = dict(self.form)
        rec["user"] = self.user
        rec["received"] = time.strftime("%Y-%m-%d %H:%M:%SZ", time.gmtime())
        with st.lock:
            st.errors.append(rec)
            st.save()
        self.reply(200, "OK\n")

    # ---- updates ----
    def held_update(self, channel):
        return self.store.update.get(channel.lower(), self.store.update["release"])

    def inc_update_check(self):
        version = to_int(self.param("version"), "version")
        build = to_int(self.param("build"), "build")
        held = self.held_update(self.param("channel", "release"))
        if (held["version"], held["build"]) > (version, build):
            self.reply(200, "fenviRex %d.%d is available\n" % (held["version"], held["build"]),
                       headers={"X-Force-Upgrade": "true" if held.get("mandatory") else "false"})
        else:
            self.reply(304)

    def inc_update(self):
        held = self.held_update("beta" if self.param("beta").lower() == "true" else "release")
        # No installer exists here: the body names the build this stand-in holds.
        self.reply(200, "fenviRex stand-in update package, version %d build %d\n" % (held["version"], held["build"]),
                   "application/octet-stream")

    # ---- account and licence side ----
    def acct_check(self):
        st = self.store
        to_int(self.param("date"), "date")
        with st.lock:
            paid = st.paid
            flights = len([f for f in st.flights if f["user"] == self.user])
        # isUpdated=true tells the client to fetch a new key, which /keygen.ws refuses.
        self.reply(200, "", headers={"X-fenviRex-isUpdated": "false" if paid else "true",
                                     "X-fenviRex-evalComplete": "false",
                                     "X-fenviRex-evalFlights": str(flights)})

    def keygen(self):
        self.reply(403, "Error: this server does not issue client keys\n")

    def register(self):
        if not self.form.get("data"):
            raise BadRequest("missing data")
        self.reply(403, "Error: this server does not register accounts\n")

    def dupe_user(self):
        uid = self.param("id").strip().upper()
        if not uid:
            raise BadRequest("missing id")
        free = uid not in [u.upper() for u in self.store.data["users"]]
        self.xml('<user id=%s available="%s"/>' % (quoteattr(uid), "true" if free else "false"))

    # ---- control, loopback only ----
    def stub_paid(self):
        if not self.loopback():
            self.reply(403, "loopback only\n")
            return
        value = self.param("value").lower()
        if value not in ("true", "false"):
            raise BadRequest("value must be true or false")
        with self.store.lock:
            self.store.paid = value == "true"
            self.store.save()
        self.reply(200, "paid=%s\n" % value)

    def stub_update(self):
        if not self.loopback():
            self.reply(403, "loopback only\n")
            return
        channel = self.param("channel", "release").lower()
        held = {"version": to_int(self.param("version"), "version"), "build": to_int(self.param("build"), "build"),
                "mandatory": self.param("mandatory").lower() == "true"}
        with self.store.lock:
            self.store.update[channel] = held
            self.store.save()
        self.reply(200, "%s=%d.%d\n" % (channel, held["version"], held["build"]))

    def stub_state(self):
        if not self.loopback():
            self.reply(403, "loopback only\n")
            return
        self.reply(200, json.dumps(self.store.snapshot(), indent=1) + "\n", "application/json")


ROUTES = {
    ("GET", "/dataupd.ws"): Handler.dataupd,
    ("GET", "/vaList.ws"): Handler.va_list,
    ("GET", "/wx.ws"): Handler.wx,
    ("GET", "/navaid.ws"): Handler.navaid,
    ("GET", "/rwy.ws"): Handler.runway,
    ("GET", "/airacversion.ws"): Handler.airac,
    ("GET", "/lastAirport.ws"): Handler.last_airport,
    ("POST", "/flightSubmit.ws"): Handler.flight_submit,
    ("POST", "/positionUpdate.ws"): Handler.position_update,
    ("GET", "/flight.do"): Handler.flight_page,
    ("POST", "/error.ws"): Handler.error_report,
    ("GET", "/incUpdateCheck.ws"): Handler.inc_update_check,
    ("GET", "/incUpdate.ws"): Handler.inc_update,
    ("GET", "/acctcheck.ws"): Handler.acct_check,
    ("POST", "/keygen.ws"): Handler.keygen,
    ("POST", "/register.ws"): Handler.register,
    ("GET", "/dupeUser.ws"): Handler.dupe_user,
    ("POST", "/stub/paid"): Handler.stub_paid,
    ("POST", "/stub/update"): Handler.stub_update,
    ("GET", "/stub/state"): Handler.stub_state,
}


class Server(ThreadingHTTPServer):
    daemon_threads = True
    request_queue_size = 64

    def handle_error(self, request, client_address):
        # A client that drops the connection or fails the TLS handshake gets one line, not a trace.
        print("connection error from %s: %s" % (client_address[0], sys.exc_info()[1]), file=sys.stderr, flush=True)


class Server6(Server):
    address_family = socket.AF_INET6


def main():
    ap = argparse.ArgumentParser(description="Stand-in for the fenviRex web server.")
    ap.add_argument("--port", type=int, default=443)
    ap.add_argument("--state", default=os.environ.get("FENVIREX_STUB_STATE") or
                    os.path.join(tempfile.gettempdir(), "fenvirex-stub-server"),
                    help="folder for the certificate and state.json")
    ap.add_argument("--data", default=os.path.join(HERE, "data.json"))
    ap.add_argument("--trust", action="store_true", help="add the certificate to Mono's user trust store (cert-sync --user)")
    ap.add_argument("--cert-only", action="store_true", help="make (and with --trust, trust) the certificate, print its path, exit")
    args = ap.parse_args()

    os.makedirs(args.state, exist_ok=True)
    cert, key = make_cert(args.state)
    if args.trust:
        trust_cert(cert)
    if args.cert_only:
        print(cert, flush=True)
        return 0

    with open(args.data, encoding="utf-8") as f:
        Handler.store = Store(json.load(f), args.state)
    with Handler.store.lock:
        Handler.store.save()
    ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    ctx.load_cert_chain(cert, key)

    servers = []
    for cls, host in ((Server, "127.0.0.1"), (Server6, "::1")):
        try:
            srv = cls((host, args.port), Handler)
        except OSError as e:
            if cls is Server:
                raise
            print("not listening on [::1]:%d - %s" % (args.port, e), file=sys.stderr, flush=True)
            continue
        srv.socket = ctx.wrap_socket(srv.socket, server_side=True, do_handshake_on_connect=False)
        servers.append(srv)

    def stop(signum, frame):
        for s in servers:
            threading.Thread(target=s.shutdown, daemon=True).start()
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    for s in servers[1:]:
        threading.Thread(target=s.serve_forever, daemon=True).start()
    print("fenviRex stand-in server on https://localhost:%d (certificate %s)" % (args.port, cert), flush=True)
    servers[0].serve_forever()
    for s in servers:
        s.server_close()
    print("stopped", flush=True)
    return 0


if __name__ == "__main__":
    sys.exit(main())
