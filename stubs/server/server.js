// Local backend for the game's scripts. The Parse REST API at /1 is the real parse-server on PostgreSQL.
// Beside it: the stand-in for the location service behind BaseSettings.LocationAPI (GET /json answers the
// caller's address) and promo images from public/ (blank placeholders).
// Logs go to the console only (read when parse-server loads).
process.env.PARSE_SERVER_LOGS_FOLDER = 'null';
const path = require('path');
const express = require('express');
const { ParseServer } = require('parse-server');

const port = process.env.PORT || 1337;
const app = express();
const api = new ParseServer({
  databaseURI: process.env.DATABASE_URI || 'postgres://book:book@127.0.0.1:5432/book',
  appId: process.env.APP_ID || 'book-app-id',
  restAPIKey: process.env.REST_API_KEY || 'book-rest-key',
  masterKey: process.env.MASTER_KEY || 'book-master-key',
  serverURL: `http://127.0.0.1:${port}/1`,
  allowClientClassCreation: true,
});

api.start().then(() => {
  app.use('/1', api.app);
  app.get('/json', (req, res) => res.json({ ip: req.socket.remoteAddress.replace(/^::ffff:/, '') }));
  app.use(express.static(path.join(__dirname, 'public')));
  app.listen(port, '127.0.0.1', () => console.log(`backend on http://127.0.0.1:${port}`));
});
