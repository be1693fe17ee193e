// Loaded into Azurite by the tests (NODE_OPTIONS=--require): its 204 answers say "Content-Length: 0".
// Without it, Mono's HttpWebRequest takes such an answer to run to the end of the connection, closes the connection
// on another thread and may meanwhile hand it to the next request, which then fails with "Operation aborted"
// (the providers retry nothing). Windows' .NET keeps the connection.
const http = require('http');
const writeHead = http.ServerResponse.prototype.writeHead;
http.ServerResponse.prototype.writeHead = function (statusCode, ...rest) {
  if (statusCode === 204 && !this.hasHeader('content-length'))
    this.setHeader('Content-Length', '0');
  return writeHead.call(this, statusCode, ...rest);
};
