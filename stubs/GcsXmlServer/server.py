#!/usr/bin/env python3
# A stand-in for the Google Cloud Storage XML API, for JalvaDor's tests only (not part of the product): an in-memory,
# path-style server (http://127.0.0.1:PORT/{bucket}/{object}) answering the calls JalvaDor.Google.Client makes:
# list buckets, list objects (prefix, delimiter, marker, max-keys), PUT/GET/HEAD/DELETE of objects, server-side copy,
# ACL and default object ACL, CORS, location, storage class, create/delete bucket, resumable upload, signed URLs.
# Every request must carry a valid "Authorization: GOOG1 access:signature" (HMAC-SHA1 over the V2 string to sign)
# made with the key given on the command line; objects readable by AllUsers and signed URLs may be read anonymously,
# and a resumable upload's session URL needs no signature.
# "POST /_test/fail?count=N&status=S" (test control, no signature) makes the next N requests fail with status S.
# Usage: server.py --access-key K --secret-key S [--port 0] [--page-size N]; prints the port it listens on, then serves until killed.
import argparse, base64, hashlib, hmac, sys, threading, time, uuid
from email.utils import formatdate
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit
from xml.sax.saxutils import escape

SUBRESOURCES = ("acl", "cors", "defaultObjectAcl", "location", "logging", "storageClass")
OWNER = "00b4903a97owner"
LOCK = threading.Lock()
BUCKETS = {}   # name -> dict(created, location, storage_class, acl, default_acl, cors, objects)
UPLOADS = {}   # upload id -> dict(bucket, key, content_type, meta, data)
FAIL = {"count": 0, "status": 503}


def owner_acl():
    return ('<AccessControlList><Owner><ID>%s</ID></Owner><Entries><Entry><Scope type="UserById"><ID>%s</ID>'
            '</Scope><Permission>FULL_CONTROL</Permission></Entry></Entries></AccessControlList>' % (OWNER, OWNER))


def iso(t):
    return time.strftime("%Y-%m-%dT%H:%M:%S.000Z", time.gmtime(t))


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    server_version = "GcsXmlServer/1.0"

    def log_message(self, *args):
        pass

    # ---- answers
    def reply(self, status, body=b"", headers=None, content_type="application/xml"):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(status)
        for name, value in (headers or {}).items():
            self.send_header(name, value)
        if body or content_type != "application/xml":
            self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def error(self, status, code, message):
        self.reply(status, "<?xml version='1.0' encoding='UTF-8'?><Error><Code>%s</Code><Message>%s</Message>"
                           "<Details>%s</Details></Error>" % (code, escape(message), escape(self.path)))

    # ---- signature
    def string_to_sign(self, resource_path, query, date):
        h = self.headers
        lines = sorted((k.lower(), ",".join(v.strip() for v in h.get_all(k))) for k in set(h.keys())
                       if k.lower().startswith("x-goog-"))
        resource = resource_path
        for name, value in query:
            if name in SUBRESOURCES:
                resource += "?" + name + ("=" + value if value else "")
                break
        parts = [self.command, h.get("Content-MD5", ""), h.get("Content-Type", ""), date]
        parts += ["%s:%s" % line for line in lines]
        parts.append(resource)
        return "\n".join(parts)

    def sign(self, text):
        mac = hmac.new(self.server.secret_key.encode("utf-8"), text.encode("utf-8"), hashlib.sha1)
        return base64.b64encode(mac.digest()).decode("ascii")

    def authenticated(self, raw_path, query):
        auth = self.headers.get("Authorization")
        if auth is None:
            return None
        if not auth.startswith("GOOG1 ") or ":" not in auth:
            return False
        access, signature = auth[6:].split(":", 1)
        date = "" if self.headers.get("x-goog-date") else self.headers.get("Date", "")
        expected = self.sign(self.string_to_sign(raw_path, query, date))
        return access == self.server.access_key and hmac.compare_digest(signature, expected)

    def signed_url_ok(self, raw_path, params):
        if "Signature" not in params or "Expires" not in params or "GoogleAccessId" not in params:
            return False
        if int(params["Expires"]) < time.time() or params["GoogleAccessId"] != self.server.access_key:
            return False
        text = "%s\n\n\n%s\n%s" % (self.command, params["Expires"], raw_path)
        return hmac.compare_digest(params["Signature"], self.sign(text))

    # ---- dispatch
    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(length) if length else b""

    def handle_any(self):
        parts = urlsplit(self.path)
        raw_path = parts.path
        query = parse_qsl(parts.query, keep_blank_values=True)
        params = dict(query)
        if raw_path == "/_test/fail":
            self.body()
            FAIL["count"], FAIL["status"] = int(params.get("count", 1)), int(params.get("status", 503))
            return self.reply(204)
        data = self.body() if self.command in ("PUT", "POST") else b""
        with LOCK:
            if FAIL["count"] > 0:
                FAIL["count"] -= 1
                return self.error(FAIL["status"], "BackendError", "Injected failure.")
        segments = unquote(raw_path).lstrip("/").split("/", 1)
        bucket = segments[0]
        key = segments[1] if len(segments) > 1 else ""
        auth = self.authenticated(raw_path, query)
        if auth is False:
            return self.error(403, "SignatureDoesNotMatch", "The request signature we calculated does not match.")
        if auth is None and "upload_id" not in params:   # the session URL itself authorizes the upload
            anonymous_read = self.command in ("GET", "HEAD") and key and (
                self.signed_url_ok(raw_path, params) or self.public(bucket, key))
            if not anonymous_read:
                return self.error(403, "AccessDenied", "Anonymous caller does not have access.")
        with LOCK:
            if not bucket:
                return self.list_buckets()
            if not key and "upload_id" not in params:
                return self.bucket_request(bucket, params, data)
            return self.object_request(bucket, key, params, data)

    do_GET = do_PUT = do_POST = do_DELETE = do_HEAD = handle_any

    def public(self, bucket, key):
        with LOCK:
            obj = BUCKETS.get(bucket, {}).get("objects", {}).get(key)
            return obj is not None and 'type="AllUsers"' in obj["acl"] and "READ" in obj["acl"].split('type="AllUsers"', 1)[1]

    # ---- buckets
    def list_buckets(self):
        items = "".join("<Bucket><Name>%s</Name><CreationDate>%s</CreationDate></Bucket>" % (escape(n), iso(b["created"]))
                        for n, b in sorted(BUCKETS.items()))
        self.reply(200, "<?xml version='1.0' encoding='UTF-8'?><ListAllMyBucketsResult><Owner><ID>%s</ID></Owner>"
                        "<Buckets>%s</Buckets></ListAllMyBucketsResult>" % (OWNER, items))

    def bucket_request(self, name, params, data):
        b = BUCKETS.get(name)
        if self.command == "PUT" and not any(s in params for s in SUBRESOURCES):
            if b is not None:
                return self.error(409, "BucketAlreadyOwnedByYou", "Your previous request to create the named bucket succeeded and you already own it.")
            text = data.decode("ascii")
            location = text.split("<LocationConstraint>")[1].split("<")[0] if "<LocationConstraint>" in text else "US"
            storage = text.split("<StorageClass>")[1].split("<")[0] if "<StorageClass>" in text else "STANDARD"
            BUCKETS[name] = dict(created=time.time(), location=location, storage_class=storage, acl=owner_acl(),
                                 default_acl=owner_acl(), cors="<CorsConfig/>", objects={})
            return self.reply(200)
        if b is None:
            return self.error(404, "NoSuchBucket", "The specified bucket does not exist.")
        if self.command == "DELETE":
            if b["objects"]:
                return self.error(409, "BucketNotEmpty", "The bucket you tried to delete is not empty.")
            del BUCKETS[name]
            return self.reply(204)
        fields = {"acl": "acl", "defaultObjectAcl": "default_acl", "cors": "cors"}
        for sub, field in fields.items():
            if sub in params:
                if self.command == "PUT":
                    b[field] = data.decode("utf-8")
                    return self.reply(200)
                return self.reply(200, b[field])
        if "location" in params:
            return self.reply(200, "<LocationConstraint>%s</LocationConstraint>" % b["location"])
        if "storageClass" in params:
            return self.reply(200, "<StorageClass>%s</StorageClass>" % b["storage_class"])
        if self.command == "GET":
            return self.list_objects(name, b, params)
        return self.error(405, "MethodNotAllowed", "The method is not allowed on a bucket.")

    def list_objects(self, name, b, params):
        prefix, delimiter = params.get("prefix", ""), params.get("delimiter", "")
        marker, max_keys = params.get("marker", ""), int(params.get("max-keys", self.server.page_size))
        entries = []   # (name, is_prefix)
        seen = set()
        for key in sorted(b["objects"]):
            if not key.startswith(prefix):
                continue
            rest = key[len(prefix):]
            if delimiter and delimiter in rest:
                common = prefix + rest[:rest.index(delimiter) + len(delimiter)]
                if common not in seen:
                    seen.add(common)
                    entries.append((common, True))
            else:
                entries.append((key, False))
        entries = [e for e in entries if e[0] > marker]
        page, truncated = entries[:max_keys], len(entries) > max_keys
        contents = "".join("<Contents><Key>%s</Key><LastModified>%s</LastModified><ETag>%s</ETag><Size>%d</Size>"
                           "</Contents>" % (escape(k), iso(b["objects"][k]["modified"]), b["objects"][k]["etag"],
                                            len(b["objects"][k]["data"])) for k, p in page if not p)
        prefixes = "".join("<CommonPrefixes><Prefix>%s</Prefix></CommonPrefixes>" % escape(k) for k, p in page if p)
        next_marker = "<NextMarker>%s</NextMarker>" % escape(page[-1][0]) if truncated else ""
        self.reply(200, "<?xml version='1.0' encoding='UTF-8'?><ListBucketResult><Name>%s</Name><Prefix>%s</Prefix>"
                        "<Marker>%s</Marker>%s<IsTruncated>%s</IsTruncated>%s%s</ListBucketResult>"
                   % (escape(name), escape(prefix), escape(marker), next_marker, "true" if truncated else "false",
                      contents, prefixes))

    # ---- objects
    def store(self, b, key, data, content_type, meta, acl=None):
        b["objects"][key] = dict(data=data, content_type=content_type or "application/octet-stream", meta=meta,
                                 etag='"%s"' % hashlib.md5(data).hexdigest(), modified=time.time(),
                                 acl=acl or b["default_acl"])
        return b["objects"][key]

    def request_meta(self):
        return {k: v for k, v in self.headers.items()
                if k.lower().startswith("x-goog-meta-") or k.lower() in ("cache-control", "content-encoding", "content-language")}

    def object_headers(self, obj):
        headers = {"ETag": obj["etag"], "Last-Modified": formatdate(obj["modified"], usegmt=True)}
        headers.update(obj["meta"])
        return headers

    def object_request(self, bucket, key, params, data):
        b = BUCKETS.get(bucket)
        if b is None:
            return self.error(404, "NoSuchBucket", "The specified bucket does not exist.")
        if "upload_id" in params:
            return self.resumable(b, params["upload_id"], data)
        obj = b["objects"].get(key)
        if self.command == "POST" and self.headers.get("x-goog-resumable") == "start":
            upload_id = uuid.uuid4().hex
            UPLOADS[upload_id] = dict(bucket=bucket, key=key, content_type=self.headers.get("Content-Type"),
                                      meta=self.request_meta(), data=b"")
            host = self.headers.get("Host")
            return self.reply(201, headers={"Location": "http://%s%s?upload_id=%s" % (host, urlsplit(self.path).path, upload_id)})
        if "acl" in params:
            if obj is None:
                return self.error(404, "NoSuchKey", "The specified key does not exist.")
            if self.command == "PUT":
                obj["acl"] = data.decode("utf-8")
                return self.reply(200)
            return self.reply(200, obj["acl"])
        if self.command == "PUT":
            source = self.headers.get("x-goog-copy-source")
            if source:
                sb, sk = unquote(source).lstrip("/").split("/", 1)
                src = BUCKETS.get(sb, {}).get("objects", {}).get(sk)
                if src is None:
                    return self.error(404, "NoSuchKey", "The specified source key does not exist.")
                replace = self.headers.get("x-goog-metadata-directive") == "REPLACE"
                new = self.store(b, key, src["data"], self.headers.get("Content-Type") if replace else src["content_type"],
                                 self.request_meta() if replace else dict(src["meta"]))
                return self.reply(200, "<CopyObjectResult><LastModified>%s</LastModified><ETag>%s</ETag></CopyObjectResult>"
                                  % (iso(new["modified"]), new["etag"]), {"ETag": new["etag"]})
            md5 = self.headers.get("Content-MD5")
            if md5 and base64.b64decode(md5) != hashlib.md5(data).digest():
                return self.error(400, "BadDigest", "The Content-MD5 you specified did not match what we received.")
            new = self.store(b, key, data, self.headers.get("Content-Type"), self.request_meta())
            return self.reply(200, headers={"ETag": new["etag"]})
        if obj is None:
            return self.error(404, "NoSuchKey", "The specified key does not exist.")
        if self.command == "DELETE":
            del b["objects"][key]
            return self.reply(204)
        headers = self.object_headers(obj)
        body, status = obj["data"], 200
        rng = self.headers.get("Range")
        if rng and rng.startswith("bytes="):
            start, _, end = rng[6:].partition("-")
            start, end = int(start), int(end) if end else len(body) - 1
            end = min(end, len(body) - 1)
            headers["Content-Range"] = "bytes %d-%d/%d" % (start, end, len(body))
            body, status = body[start:end + 1], 206
        if self.command == "HEAD":
            self.send_response(status)
            for n, v in headers.items():
                self.send_header(n, v)
            self.send_header("Content-Type", obj["content_type"])
            self.send_header("Content-Length", str(len(body)))
            self.end_headers()
            return
        self.reply(status, body, headers, obj["content_type"])

    def resumable(self, b, upload_id, data):
        upload = UPLOADS.get(upload_id)
        if upload is None or self.command != "PUT":
            return self.error(404, "NoSuchUpload", "The upload session does not exist.")
        crange = self.headers.get("Content-Range")
        total = None
        if crange:
            spec, _, size = crange[6:].partition("/")
            total = None if size == "*" else int(size)
            if spec != "*":
                start = int(spec.split("-")[0])
                upload["data"] = upload["data"][:start] + data
        else:
            upload["data"] = data
            total = len(data)
        if total is not None and len(upload["data"]) >= total:
            new = self.store(BUCKETS[upload["bucket"]], upload["key"], upload["data"], upload["content_type"], upload["meta"])
            return self.reply(200, headers={"ETag": new["etag"]})
        headers = {"Range": "bytes=0-%d" % (len(upload["data"]) - 1)} if upload["data"] else {}
        self.reply(308, headers=headers)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--access-key", required=True)
    parser.add_argument("--secret-key", required=True)
    parser.add_argument("--page-size", type=int, default=1000, help="objects per listing page when max-keys is not given")
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.access_key, server.secret_key, server.page_size = args.access_key, args.secret_key, args.page_size
    print(server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
