#!/usr/bin/env python3
"""Stand-in for the shop panel's SOAP services (and the update and partner-licence services),
Python standard library only. It serves HTTPS on 127.0.0.1, checks each request's login and key
by the same rule as AACE.Session, and computes every answer from the request and its state: a
JSON file that tests write (shop, orders, items, updates). Received backups and events are kept
beside that file. The subscription check (setActive) and the partner licence check always refuse.

    panel.py --port 8443 [--port 443] --state state.json --cert server.pem --key server.key [--rsa rsa.key --ca-cert ca.pem --ca-key ca.key]
"""
import argparse
import base64
import datetime
import hashlib
import http.server
import json
import os
import re
import secrets
import ssl
import subprocess
import tempfile
import threading
import time
import xml.etree.ElementTree as ET
from urllib.parse import urlparse, parse_qs

ENV = "http://schemas.xmlsoap.org/soap/envelope/"
XSI = "http://www.w3.org/2001/XMLSchema-instance"
ARGS = None
LOCK = threading.Lock()
CALLS = {}


# ---- the AACE.Session rule -------------------------------------------------------------------

def hash_password(text):
    return hashlib.sha256(text.encode("utf-8")).hexdigest()


def valid_key(password, key):
    """The key is HashPassword(HashPassword(password) + yyyy-MM-dd) of the panel's day; the day
    before and after are accepted too (midnight, cached clocks)."""
    today = datetime.datetime.now().date()
    days = [today + datetime.timedelta(days=d) for d in (-1, 0, 1)]
    return key in [hash_password(hash_password(password) + d.isoformat()) for d in days]


# ---- state -----------------------------------------------------------------------------------

def state():
    with open(ARGS.state, encoding="utf-8") as f:
        return json.load(f)


def data_dir(*parts):
    path = os.path.join(os.path.dirname(os.path.abspath(ARGS.state)), "panel-data", *parts)
    os.makedirs(path, exist_ok=True)
    return path


def count(name):
    with LOCK:
        CALLS[name] = CALLS.get(name, 0) + 1
        return CALLS[name]


# ---- SOAP in and out -------------------------------------------------------------------------

def local(tag):
    return tag.split("}")[-1]


SIMPLE_TYPES = {"int", "long", "string", "boolean", "double", "decimal"}


def is_array_item(element):
    """Literal clients name each array item after its type: a simple one, or a complex "...Type"."""
    name = local(element.tag)
    return name in SIMPLE_TYPES or (name.endswith("Type") and len(element) > 0)


def to_value(element, index):
    """An element as a str, a list (SOAP arrays, of one item too) or a dict; href/id resolved."""
    href = element.get("href")
    if href:
        element = index.get(href.lstrip("#"), element)
    children = list(element)
    if not children:
        return element.text or ""
    names = [local(c.tag) for c in children]
    if any(local(k) == "arrayType" for k in element.attrib) or (len(set(names)) == 1 and (len(names) > 1 or is_array_item(children[0]))):
        return [to_value(c, index) for c in children]
    return {local(c.tag): to_value(c, index) for c in children}


def parse_request(body):
    root = ET.fromstring(body)
    soap_body = next(e for e in root.iter() if local(e.tag) == "Body")
    index = {e.get("id"): e for e in soap_body.iter() if e.get("id")}
    operation = next(e for e in soap_body if not e.get("id") or local(e.tag) != "Item")
    parts = [to_value(c, index) for c in operation]
    return local(operation.tag), operation.tag.split("}")[0].lstrip("{") if "}" in operation.tag else "", parts[0] if parts else {}


def build(parent, name, value):
    element = ET.SubElement(parent, name)
    if isinstance(value, dict):
        for key, item in value.items():
            if item is not None:
                build(element, key, item)
    elif isinstance(value, list):
        item_name, items = value[0], value[1]
        element.set("{http://schemas.xmlsoap.org/soap/encoding/}arrayType", "ns:%s[%d]" % (item_name, len(items)))
        for item in items:
            build(element, item_name, item)
    elif isinstance(value, bool):
        element.text = "true" if value else "false"
    else:
        element.text = str(value)
    return element


def envelope(namespace, operation, part, answer):
    ET.register_namespace("SOAP-ENV", ENV)
    env = ET.Element("{%s}Envelope" % ENV)
    body = ET.SubElement(env, "{%s}Body" % ENV)
    wrapper = ET.SubElement(body, "ns:%s" % (operation + "Response"))
    wrapper.set("xmlns:ns", namespace)
    wrapper.set("xmlns", namespace)
    build(wrapper, part, answer)
    return b'<?xml version="1.0" encoding="UTF-8"?>' + ET.tostring(env)


def errors(code=0, text=""):
    return {"faultCode": code, "faultString": text}


# ---- operations ------------------------------------------------------------------------------

def authenticated(request, login_name, key_name):
    shop = state()["shop"]
    auth = request.get("authenticate") or {}
    return auth.get(login_name) == shop["login"] and valid_key(shop["password"], auth.get(key_name, ""))


def refused():
    return {"errors": errors(1, "Bad login or password")}


def get_server_time(request):
    if request.get("authenticate") and not authenticated(request, "system_login", "system_key"):
        return refused()
    return {"errors": errors(), "time": int(time.time())}


def get_currencies(request):
    if not authenticated(request, "system_login", "system_key"):
        return refused()
    return {"errors": errors(), "currencies": ["currenciesType", [{"id": c} for c in state()["shop"]["currencies"]]]}


def get_shops_data(request):
    if not authenticated(request, "system_login", "system_key"):
        return refused()
    return {"errors": errors(), "client_id": state()["shop"]["client_id"]}


def pdf(lines):
    """A one-page PDF showing the given lines."""
    text = " ".join("(%s) Tj 0 -20 Td" % l.replace("\\", "").replace("(", "").replace(")", "") for l in lines)
    content = ("BT /F1 14 Tf 50 780 Td %s ET" % text).encode("latin-1", "replace")
    objects = [b"<< /Type /Catalog /Pages 2 0 R >>", b"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
               b"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
               b"<< /Length %d >>\nstream\n" % len(content) + content + b"\nendstream",
               b"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"]
    out, offsets = b"%PDF-1.4\n", []
    for number, obj in enumerate(objects, 1):
        offsets.append(len(out))
        out += b"%d 0 obj\n" % number + obj + b"\nendobj\n"
    xref = len(out)
    out += b"xref\n0 %d\n0000000000 65535 f \n" % (len(objects) + 1) + b"".join(b"%010d 00000 n \n" % o for o in offsets)
    return base64.b64encode(out + b"trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objects) + 1, xref)).decode()


def create_documents(request):
    if not authenticated(request, "system_login", "system_key"):
        return {"errors": errors(1, "Bad login or password")}
    orders = state().get("orders", {})
    sections = {}
    for param in request.get("params") or []:
        sn = str(param.get("order_sn")[0])
        kind = param.get("document_type")
        order = orders.get(sn)
        section = {"vat_invoice": "invoices", "sales_confirmation": "sales_confirmation"}.get(kind, "fiscal_receipts")
        item = "vat_invoice" if kind == "vat_invoice" else "r"
        if order is None or kind not in order.get("documents", {}):
            sections[section] = {item: ["documentDataType", [{"data": "", "error": errors(2, "No document %s for order %s" % (kind, sn))}]]}
        elif kind == "fiscal_receipt":
            data = base64.b64encode(json.dumps(order["documents"][kind]).encode()).decode()
            sections[section] = {item: ["documentDataType", [{"data": data, "error": errors()}]]}
        else:
            title = {"vat_invoice": "VAT invoice", "sales_confirmation": "Sales confirmation"}[kind]
            lines = [title + " for order " + sn] + ["%s x %s" % (l["name"], l["quantity"]) for l in order.get("lines", [])]
            sections[section] = {"pdf_base64": pdf(lines), item: ["documentDataType", [{"data": "", "error": errors()}]]}
    return {"errors": errors(), "documents": sections}


def get_labels(request):
    if not authenticated(request, "system_login", "system_key"):
        return {"errors": errors(1, "Bad login or password")}
    sn = str((request.get("params") or {}).get("order_sn"))
    order = state().get("orders", {}).get(sn)
    if not order or "labels" not in order:
        return {"errors": errors(2, "No packages in order " + sn)}
    labels = order["labels"]
    if count("labels-" + sn) <= labels.get("ready_after", 0):
        return {"errors": errors(1284, "Labels are being generated")}
    return {"errors": errors(), "labels_type": labels.get("type", "A6"),
            "labels": ["string", [pdf(["Label %d of order %s" % (i + 1, sn)]) for i in range(labels.get("count", 1))]]}


def printer_get_documents(request):
    if not authenticated(request, "userLogin", "authenticateKey"):
        return {"errors": errors(1, "Bad login or password")}
    params = request.get("params") or {}
    st = state()
    if params.get("printerAccessKey") != st["shop"].get("instanceAccessKey"):
        return {"errors": errors(3, "Wrong printer access key")}
    key = "%s-%s" % (params.get("itemType"), params.get("itemId"))
    item = st.get("items", {}).get(key)
    if item is None:
        return {"errors": errors(2, "No documents for " + key)}
    skip = str(params.get("skipNotGeneratedDocument")).lower() == "true"
    if count("item-" + key) <= item.get("ready_after", 0) and not skip:
        return {"errors": errors(1284, "Documents are being generated")}
    documents = []
    for doc in item["documents"]:
        body = doc["body"] if doc["type"] != "Pdf" else json.dumps([pdf([line]) for line in doc["body"]])
        documents.append({"Printer": doc["printer"], "DocumentType": doc["type"],
                          "DocumentBody": body if isinstance(body, str) else json.dumps(body)})
    return {"errors": errors(), "documents": json.dumps(documents)}


def insert_configuration_backup(request):
    if not authenticated(request, "userLogin", "authenticateKey"):
        return {"errors": errors(1, "Bad login or password")}
    params = request.get("params") or {}
    device = params.get("deviceId", "")
    day = (params.get("date") or "")[:10]
    if params.get("hash") != hash_password(device + "_HASH_SALT_PLACEHOLDER" + day):
        return {"errors": errors(4, "Wrong hash")}
    for config in params.get("configs") or []:
        raw = base64.b64decode(base64.b64decode(config["configFile"]))
        kind = config.get("configType") or config.get("configType1")  # literal clients send the member's own name
        with open(os.path.join(data_dir("backups", device, kind), "latest"), "wb") as f:
            f.write(raw)
    return {"errors": errors()}


def set_active(request):
    return {"errors": errors(2, "No active subscription for this device"),
            "result": {"subscriptionType": "disable", "minutesToWaitForFreeSubscription": 60}}


def get_panel_printers(request):
    if not authenticated(request, "userLogin", "authenticateKey"):
        return {"errors": errors(1, "Bad login or password")}
    key = (request.get("params") or {}).get("instanceAccessKey")
    return {"errors": errors() if key == state()["shop"].get("instanceAccessKey") else errors(3, "Unknown instance")}


def get_application_info(request):
    expected = hash_password("%s%s%s%s" % (request.get("domain"), request.get("appId"), "APP_INFO_SECRET_PLACEHOLDER",
                                           datetime.date.today().strftime("%Y%m%d")))
    if request.get("hash") != expected:
        return {"errors": errors(1, "Blocked application")}
    versions = state().get("updates", [])
    return {"errors": errors(), "result": {
        "lastVersion": versions[-1]["version"] if versions else request.get("appVersion"),
        "versions": ["versionType", [{"version": v["version"], "changelog": v["changelog"]} for v in versions]]}}


def do_check_license(request):
    return {"licenseValid": False}


def add_events(request):
    if not authenticated(request, "userLogin", "authenticateKey"):
        return {"errors": errors(1, "Bad login or password")}
    events = (request.get("params") or {}).get("events") or []
    with open(os.path.join(data_dir("events"), "events.jsonl"), "a", encoding="utf-8") as f:
        for event in events:
            f.write(json.dumps(event) + "\n")
    return {"errors": errors()}


def openssl(*args, data=None):
    return subprocess.run(["openssl", *args], input=data, capture_output=True, check=True).stdout


def rsa_numbers():
    text = openssl("rsa", "-in", ARGS.rsa, "-noout", "-text").decode()
    def number(name):
        block = re.search(name + r":\s*\n((?:\s+[0-9a-f:]+\n)+)", text).group(1)
        return int(re.sub(r"[\s:]", "", block), 16)
    exponent = int(re.search(r"publicExponent: (\d+)", text).group(1))
    return number("modulus"), exponent, number("privateExponent")


def keyset():
    n, e, _ = rsa_numbers()
    raw = lambda v: v.to_bytes((v.bit_length() + 7) // 8, "big")
    kid = datetime.datetime.now().strftime("%Y-%m-%d_%H-%M-%S") + "_k1"
    return {"keys": [{"kty": "RSA", "n": base64.b64encode(raw(n)).decode(), "e": base64.b64encode(raw(e)).decode(), "alg": "RSA1_5", "kid": kid}]}


def rsa_decrypt(value):
    n, _, d = rsa_numbers()
    block = pow(int.from_bytes(base64.b64decode(value), "big"), d, n).to_bytes((n.bit_length() + 7) // 8, "big")
    return block[block.index(b"\x00", 2) + 1:]


def get_latest_certificate(request):
    if not authenticated(request, "userLogin", "authenticateKey"):
        return {"errors": errors(1, "Bad login or password")}
    params = request.get("params") or {}
    key, iv = rsa_decrypt(params["cipherKey"]), rsa_decrypt(params["iv"])
    passphrase = secrets.token_hex(12)
    with tempfile.TemporaryDirectory() as tmp:
        k, csr, crt, pfx = (os.path.join(tmp, n) for n in ("k.pem", "r.csr", "c.pem", "c.pfx"))
        openssl("req", "-new", "-newkey", "rsa:2048", "-nodes", "-keyout", k, "-out", csr, "-subj", "/CN=*.printer.garverel.example")
        openssl("x509", "-req", "-in", csr, "-CA", ARGS.ca_cert, "-CAkey", ARGS.ca_key, "-CAcreateserial", "-days", "365", "-out", crt)
        openssl("pkcs12", "-export", "-inkey", k, "-in", crt, "-out", pfx, "-passout", "pass:" + passphrase, "-keypbe", "PBE-SHA1-3DES", "-certpbe", "PBE-SHA1-3DES", "-macalg", "sha1")
        with open(pfx, "rb") as f:
            certificate = f.read()
    seal = lambda data: base64.b64encode(base64.b64encode(openssl("enc", "-aes-256-cbc", "-K", key.hex(), "-iv", iv.hex(), data=data)).decode().encode()).decode()
    return {"errors": errors(), "result": {"certificate": seal(certificate), "passphrase": seal(passphrase.encode())}}


OPERATIONS = {
    "getServerTime": (get_server_time, "getServerTimeResponse"),
    "getCurrencies": (get_currencies, "getCurrenciesResponse"),
    "getShopsData": (get_shops_data, "shopData"),
    "createDocuments": (create_documents, "createDocumentsResponse"),
    "getLabels": (get_labels, "getLabelsResponse"),
    "printerGetDocuments": (printer_get_documents, "printerGetDocumentsResponse"),
    "insertConfigurationBackup": (insert_configuration_backup, "insertConfigurationBackupResponse"),
    "setActive": (set_active, "setActiveResponse"),
    "getPanelPrinters": (get_panel_printers, "getPanelPrintersResponse"),
    "getApplicationInfo": (get_application_info, "getApplicationInfoResponse"),
    "doCheckLicense": (do_check_license, "doCheckLicenseResponse"),
    "addEvents": (add_events, "addEventsResponse"),
    "getLatestCertificate": (get_latest_certificate, "getLatestCertificateResponse"),
}


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def send(self, status, body, content_type="text/xml; charset=utf-8"):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlparse(self.path).path
        if path == "/data/keyset.json":
            return self.send(200, json.dumps(keyset()).encode(), "application/json")
        match = re.match(r"^/backups/([^/]+)/([^/]+)/latest$", path)
        if match:
            file = os.path.join(data_dir("backups", match.group(1), match.group(2)), "latest")
            if os.path.exists(file):
                with open(file, "rb") as f:
                    return self.send(200, f.read(), "application/octet-stream")
        self.send(404, b"not found", "text/plain")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            operation, namespace, request = parse_request(body)
            handler, part = OPERATIONS[operation]
            answer = handler(request if isinstance(request, dict) else {})
            self.send(200, envelope(namespace, operation, part, answer))
        except Exception as error:  # answered as a SOAP fault, as the panel does
            if os.environ.get("PANEL_VERBOSE"):
                import traceback
                traceback.print_exc()
                print(body.decode("utf-8", "replace"))
            fault = '<SOAP-ENV:Envelope xmlns:SOAP-ENV="%s"><SOAP-ENV:Body><SOAP-ENV:Fault><faultcode>SOAP-ENV:Server</faultcode><faultstring>%s</faultstring></SOAP-ENV:Fault></SOAP-ENV:Body></SOAP-ENV:Envelope>' % (ENV, type(error).__name__ + ": " + str(error).replace("<", " "))
            self.send(500, fault.encode())

    def log_message(self, format, *args):
        if os.environ.get("PANEL_VERBOSE"):
            super().log_message(format, *args)


def main():
    global ARGS
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, action="append", required=True)
    parser.add_argument("--state", required=True)
    parser.add_argument("--cert", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--rsa")
    parser.add_argument("--ca-cert")
    parser.add_argument("--ca-key")
    ARGS = parser.parse_args()
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(ARGS.cert, ARGS.key)
    servers = []
    for port in ARGS.port:
        server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
        server.socket = context.wrap_socket(server.socket, server_side=True)
        servers.append(threading.Thread(target=server.serve_forever, daemon=True))
        servers[-1].start()
    for thread in servers:
        thread.join()


if __name__ == "__main__":
    main()
