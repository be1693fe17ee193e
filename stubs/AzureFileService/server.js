// A small stand-in for the Azure Files REST service (Azurite has none), for the tests of JalvaDor.Azure's file
// shares: in memory, on 127.0.0.1, path-style (http://127.0.0.1:PORT/ACCOUNT/share/dir/file), answering the calls
// WindowsAzure.Storage 9.3.3 makes for the code: list/create/delete/exists shares and their ACL, create/delete/exists
// and list directories, create/delete files, write and read ranges, get/set properties and metadata, server-side
// copy. Requests are not authenticated. Usage: node server.js PORT
'use strict';
const http = require('http');
const crypto = require('crypto');

const shares = new Map(); // name -> { dirs: Set<path>, files: Map<path, file>, meta, modified, etag }
const now = () => new Date().toUTCString();
const etag = () => '"0x' + crypto.randomBytes(6).toString('hex').toUpperCase() + '"';
const esc = s => s.replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;');

function send(res, status, headers, body) {
  headers = Object.assign({ 'x-ms-request-id': crypto.randomUUID(), 'x-ms-version': '2018-03-28', 'Date': now() }, headers);
  if (body !== undefined && headers['Content-Length'] === undefined) headers['Content-Length'] = Buffer.byteLength(body);
  if (body === undefined && headers['Content-Length'] === undefined) headers['Content-Length'] = 0;
  res.writeHead(status, headers);
  res.end(body);
}

function fail(res, status, code) {
  const body = `<?xml version="1.0" encoding="utf-8"?><Error><Code>${code}</Code><Message>${code}</Message></Error>`;
  send(res, status, { 'Content-Type': 'application/xml', 'x-ms-error-code': code }, body);
}

function metaHeaders(meta) {
  const h = {};
  for (const [k, v] of Object.entries(meta || {})) h['x-ms-meta-' + k] = v;
  return h;
}

function readMeta(req) {
  const meta = {};
  for (const [k, v] of Object.entries(req.headers)) if (k.startsWith('x-ms-meta-')) meta[k.substring(10)] = v;
  return meta;
}

function fileHeaders(f) {
  const h = Object.assign({
    'x-ms-type': 'File', 'Content-Type': f.contentType || 'application/octet-stream', 'Last-Modified': f.modified, 'ETag': f.etag,
    'x-ms-content-length': f.data.length
  }, metaHeaders(f.meta));
  if (f.md5) h['Content-MD5'] = f.md5;
  if (f.cacheControl) h['Cache-Control'] = f.cacheControl;
  if (f.copy) Object.assign(h, { 'x-ms-copy-id': f.copy.id, 'x-ms-copy-status': 'success', 'x-ms-copy-source': f.copy.source,
    'x-ms-copy-progress': `${f.data.length}/${f.data.length}`, 'x-ms-copy-completion-time': f.copy.time });
  return h;
}

function range(req, length) {
  const r = req.headers['x-ms-range'] || req.headers['range'];
  const m = r && /bytes=(\d+)-(\d*)/.exec(r);
  if (!m) return null;
  return [Number(m[1]), m[2] === '' ? length - 1 : Math.min(Number(m[2]), length - 1)];
}

function handle(req, res, body) {
  const url = new URL(req.url, 'http://localhost');
  const q = url.searchParams;
  const parts = url.pathname.split('/').filter(p => p.length).map(decodeURIComponent);
  const account = parts.shift();
  const shareName = parts.shift();
  const path = parts.join('/');
  const method = req.method;
  const restype = q.get('restype'), comp = q.get('comp');

  if (!shareName) {
    if (comp === 'list') {
      const prefix = q.get('prefix') || '';
      const items = [...shares.entries()].filter(([n]) => n.startsWith(prefix)).sort().map(([n, s]) =>
        `<Share><Name>${esc(n)}</Name><Properties><Last-Modified>${s.modified}</Last-Modified><Etag>${s.etag}</Etag><Quota>5120</Quota></Properties></Share>`).join('');
      return send(res, 200, { 'Content-Type': 'application/xml' },
        `<?xml version="1.0" encoding="utf-8"?><EnumerationResults ServiceEndpoint="http://${req.headers.host}/${account}/"><Shares>${items}</Shares><NextMarker /></EnumerationResults>`);
    }
    if (restype === 'service' && comp === 'properties')
      return method === 'GET' ? send(res, 200, { 'Content-Type': 'application/xml' },
        '<?xml version="1.0" encoding="utf-8"?><StorageServiceProperties><HourMetrics><Version>1.0</Version><Enabled>false</Enabled><RetentionPolicy><Enabled>false</Enabled></RetentionPolicy></HourMetrics><MinuteMetrics><Version>1.0</Version><Enabled>false</Enabled><RetentionPolicy><Enabled>false</Enabled></RetentionPolicy></MinuteMetrics><Cors /></StorageServiceProperties>')
        : send(res, 202, {});
    return fail(res, 400, 'InvalidQueryParameterValue');
  }

  let share = shares.get(shareName);
  if (restype === 'share' && !path) {
    if (method === 'PUT' && !comp) {
      if (share) return fail(res, 409, 'ShareAlreadyExists');
      shares.set(shareName, { dirs: new Set(['']), files: new Map(), meta: readMeta(req), modified: now(), etag: etag() });
      return send(res, 201, { 'ETag': shares.get(shareName).etag, 'Last-Modified': now() });
    }
    if (!share) return fail(res, 404, 'ShareNotFound');
    if (method === 'DELETE') { shares.delete(shareName); return send(res, 202, {}); }
    if (comp === 'acl')
      return method === 'PUT' ? send(res, 200, { 'ETag': share.etag, 'Last-Modified': share.modified })
        : send(res, 200, { 'Content-Type': 'application/xml', 'ETag': share.etag, 'Last-Modified': share.modified }, '<?xml version="1.0" encoding="utf-8"?><SignedIdentifiers />');
    if (comp === 'metadata' && method === 'PUT') { share.meta = readMeta(req); return send(res, 200, { 'ETag': share.etag }); }
    if (comp === 'properties' && method === 'PUT') return send(res, 200, { 'ETag': share.etag, 'Last-Modified': share.modified });
    return send(res, 200, Object.assign({ 'ETag': share.etag, 'Last-Modified': share.modified, 'x-ms-share-quota': 5120 }, metaHeaders(share.meta)));
  }
  if (!share) return fail(res, 404, 'ShareNotFound');

  const parentOf = p => p.includes('/') ? p.substring(0, p.lastIndexOf('/')) : '';
  if (restype === 'directory') {
    if (comp === 'list') {
      if (!share.dirs.has(path)) return fail(res, 404, 'ResourceNotFound');
      const childOf = p => p !== path && parentOf(p) === path;
      const name = p => p.substring(p.lastIndexOf('/') + 1);
      const dirs = [...share.dirs].filter(childOf).sort().map(d => `<Directory><Name>${esc(name(d))}</Name><Properties /></Directory>`);
      const files = [...share.files.entries()].filter(([p]) => childOf(p)).sort().map(([p, f]) =>
        `<File><Name>${esc(name(p))}</Name><Properties><Content-Length>${f.data.length}</Content-Length></Properties></File>`);
      return send(res, 200, { 'Content-Type': 'application/xml' },
        `<?xml version="1.0" encoding="utf-8"?><EnumerationResults ServiceEndpoint="http://${req.headers.host}/${account}/" ShareName="${esc(shareName)}" DirectoryPath="${esc(path)}"><Entries>${files.join('')}${dirs.join('')}</Entries><NextMarker /></EnumerationResults>`);
    }
    if (method === 'PUT' && !comp) {
      if (share.dirs.has(path)) return fail(res, 409, 'ResourceAlreadyExists');
      if (!share.dirs.has(parentOf(path))) return fail(res, 404, 'ParentNotFound');
      share.dirs.add(path);
      return send(res, 201, { 'ETag': etag(), 'Last-Modified': now() });
    }
    if (!share.dirs.has(path)) return fail(res, 404, 'ResourceNotFound');
    if (method === 'DELETE') {
      if ([...share.dirs].some(d => parentOf(d) === path && d !== path) || [...share.files.keys()].some(p => parentOf(p) === path))
        return fail(res, 409, 'DirectoryNotEmpty');
      share.dirs.delete(path);
      return send(res, 202, {});
    }
    return send(res, 200, { 'ETag': share.etag, 'Last-Modified': share.modified });
  }

  let file = share.files.get(path);
  if (method === 'PUT' && !comp) {
    if (!share.dirs.has(parentOf(path))) return fail(res, 404, 'ParentNotFound');
    const source = req.headers['x-ms-copy-source'];
    if (source) {
      const sp = new URL(source).pathname.split('/').filter(p => p.length).map(decodeURIComponent);
      const from = shares.get(sp[1]) && shares.get(sp[1]).files.get(sp.slice(2).join('/'));
      if (!from) return fail(res, 404, 'CannotVerifyCopySource');
      const id = crypto.randomUUID();
      share.files.set(path, Object.assign({}, from, { data: Buffer.from(from.data), modified: now(), etag: etag(), meta: Object.assign({}, from.meta), copy: { id, source, time: now() } }));
      return send(res, 202, { 'ETag': share.files.get(path).etag, 'Last-Modified': now(), 'x-ms-copy-id': id, 'x-ms-copy-status': 'success' });
    }
    file = { data: Buffer.alloc(Number(req.headers['x-ms-content-length'] || 0)), contentType: req.headers['x-ms-content-type'],
      md5: req.headers['x-ms-content-md5'], cacheControl: req.headers['x-ms-cache-control'], meta: readMeta(req), modified: now(), etag: etag() };
    share.files.set(path, file);
    return send(res, 201, { 'ETag': file.etag, 'Last-Modified': file.modified });
  }
  if (!file) return fail(res, 404, 'ResourceNotFound');
  if (method === 'DELETE') { share.files.delete(path); return send(res, 202, {}); }
  if (method === 'PUT' && comp === 'range') {
    const [start, end] = range(req, Number.MAX_SAFE_INTEGER);
    if (req.headers['x-ms-write'] === 'clear') file.data.fill(0, start, end + 1);
    else body.copy(file.data, start);
    file.modified = now(); file.etag = etag();
    const h = { 'ETag': file.etag, 'Last-Modified': file.modified };
    if (req.headers['content-md5']) h['Content-MD5'] = req.headers['content-md5'];
    return send(res, 201, h);
  }
  if (method === 'PUT' && comp === 'properties') {
    if (req.headers['x-ms-content-length'] !== undefined) {
      const data = Buffer.alloc(Number(req.headers['x-ms-content-length']));
      file.data.copy(data, 0, 0, Math.min(data.length, file.data.length));
      file.data = data;
    }
    file.contentType = req.headers['x-ms-content-type'];
    file.md5 = req.headers['x-ms-content-md5'];
    file.cacheControl = req.headers['x-ms-cache-control'];
    file.modified = now(); file.etag = etag();
    return send(res, 200, { 'ETag': file.etag, 'Last-Modified': file.modified });
  }
  if (method === 'PUT' && comp === 'metadata') { file.meta = readMeta(req); file.etag = etag(); return send(res, 200, { 'ETag': file.etag }); }
  if (method === 'HEAD') return send(res, 200, Object.assign(fileHeaders(file), { 'Content-Length': file.data.length }));
  if (method === 'GET') {
    const r = range(req, file.data.length);
    if (r) {
      const chunk = file.data.subarray(r[0], r[1] + 1);
      const h = Object.assign(fileHeaders(file), { 'Content-Length': chunk.length, 'Content-Range': `bytes ${r[0]}-${r[1]}/${file.data.length}` });
      if (h['Content-MD5']) { h['x-ms-content-md5'] = h['Content-MD5']; delete h['Content-MD5']; } // a range carries the whole file's MD5 under its own name
      return send(res, 206, h, chunk);
    }
    return send(res, 200, Object.assign(fileHeaders(file), { 'Content-Length': file.data.length }), file.data);
  }
  return fail(res, 400, 'UnsupportedHttpVerb');
}

http.createServer((req, res) => {
  const chunks = [];
  req.on('data', c => chunks.push(c));
  req.on('end', () => {
    try { handle(req, res, Buffer.concat(chunks)); }
    catch (e) { fail(res, 500, 'InternalError'); }
  });
}).listen(Number(process.argv[2]), '127.0.0.1');
