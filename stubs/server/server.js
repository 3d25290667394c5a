// Stand-in game server (and Graph stand-in) for the client in src/: the socket.io protocol that
// NetworkManager and the scripts' NetworkManager.say calls define, with users, queues and games
// kept in memory, plus the few Graph endpoints FBManager calls. Listens on 127.0.0.1 only.
'use strict';
const http = require('http'), zlib = require('zlib'), crypto = require('crypto');
const fs = require('fs'), path = require('path');
const { Server } = require('socket.io');

const settings = JSON.parse(fs.readFileSync(path.join(__dirname, '../../src/Resources/Settings.json'), 'utf8'));
const PORT = +process.env.BG_PORT || +new URL(settings.serverUrl).port;
const START_DELAY = +(process.env.BG_START_DELAY ?? 9000); // ms from "created" to the first turn
const DOUBLING_TIME = 15, BONUS_WAIT = 43200, VIDEO_LIMIT = 5, START_COINS = 5000;
const PRODUCTS = ['c101', 'c102', 'c103', 'c104', 'c105', 'c106'];
const COUNTRIES = ['tr', 'de', 'us', 'fr', 'it', 'es', 'gb', 'nl'];
const PERMISSIONS = ['public_profile', 'user_friends', 'user_hometown', 'user_location'];

const users = new Map(), queues = {}, requests = new Map();
let seq = 0;
const log = (...a) => console.log(new Date().toISOString().slice(11, 19), ...a);
const now = () => Math.floor(Date.now() / 1000);
const secs = t => Math.round((Date.now() - t) / 1000);
const die = () => 1 + crypto.randomInt(6);
const roll = () => { const a = die(), b = die(); return a === b ? [a, a, a, a] : [a, b]; };
const levelOf = id => Object.hasOwn(settings.levels, id) ? settings.levels[id] : null;
const checksum = t => [...t].reduce((s, c) => s + ({ a: 3, b: 2, c: 1, y: 4 }[c] || 0), 0);
const digest = t => crypto.createHash('sha256').update(t).digest();
// 15 digits starting with "10", so never the "19820102" prefix that FBManager sends to avatarUrl.
const fbidOf = t => '10' + (digest(t).readBigUInt64BE(0) % 10n ** 13n).toString().padStart(13, '0');

// ---- users ----
function userFor(token) {
  const id = fbidOf(token);
  if (!users.has(id)) {
    users.set(id, { facebook_id: id, first_name: 'Player', last_name: id.slice(-4),
      country: COUNTRIES[digest(token)[8] % COUNTRIES.length], coins: START_COINS, experience: 0, xp: 0,
      tbonustime: 0, d1: die(), d2: die(), videoDay: '', videos: 0, socket: null, did: null, game: null });
    log('user created', id);
  }
  return users.get(id);
}
const send = (u, msg) => u.socket && u.socket.emit('serverEvent', msg);
const profile = u => ({ facebook_id: u.facebook_id, first_name: u.first_name, last_name: u.last_name,
  country: u.country, coins: u.coins, experience: u.experience, state: u.game ? 'gaming' : 'awaiting' });
const dailyBonus = u => ({ st: now(), d1: u.d1, d2: u.d2, bonus: (u.d1 + u.d2) * 100, tbonustime: u.tbonustime });
const posture = u => ({ type: 'postureArrived', userinfo: { state: u.game ? 'gaming' : 'awaiting',
  coins: u.coins, experience: u.experience, xp: u.xp, dailyBonus: dailyBonus(u) } });

function unqueue(u) {
  for (const q of Object.values(queues)) if (q.includes(u)) q.splice(q.indexOf(u), 1);
}
// Pending direct-match requests of u end: its friends hear the owner gave up, its challengers (unless
// only u's own requests end) a decline.
function dropRequests(u, own) {
  for (const r of [...requests.values()]) if (r.from === u || (!own && r.to === u)) {
    requests.delete(r.id);
    if (r.from === u) send(r.to, { type: 'dmRequestOwnerGaveUp' }); else send(r.from, { type: 'dmRequestDeclined' });
  }
}
function offline(u) {
  if (!u.socket) return;
  u.socket = null;
  unqueue(u);
  dropRequests(u);
  log('user offline', u.facebook_id);
}
function reject(socket, reason) {
  log('auth rejected', reason);
  socket.emit('serverEvent', { type: 'authRejected', reason });
  setTimeout(() => socket.disconnect(true), 100);
}

// ---- games ----
// Columns 0-23 are points, 24/25 the bars of types 0/1, 26/27 their borne-off piles.
function startBoard() {
  const cm = Array.from({ length: 28 }, () => []);
  let id = 0;
  for (const [col, n] of [[0, 2], [11, 5], [16, 3], [18, 5]]) for (let k = 0; k < n; k++) cm[col].push(id++);
  for (const [col, n] of [[23, 2], [12, 5], [7, 3], [5, 5]]) for (let k = 0; k < n; k++) cm[col].push(id++);
  return cm;
}
const validCm = cm => Array.isArray(cm) && cm.length === 28 &&
  cm.every(c => Array.isArray(c) && c.every(Number.isInteger)) && cm.flat().length === 30;

// Doubling is the round user's, before the roll, from the second turn on, unless the opponent owns
// the cube; "all" is what both players can cover.
function amounts(g) {
  const cap = Math.min(...g.players.map(u => u.coins));
  if (g.turns < 2 || g.dicePlayed || g.cube === 1 - g.roundUser || cap <= g.stake) return { double: 0, all: 0 };
  return { double: Math.min(g.stake * 2, cap), all: cap };
}
const roundvars = g => ({ dicePlayed: g.dicePlayed, doubleRequestType: g.dreq ? g.dreq.dtype : 'none',
  wastedRoundtime: secs(g.turnAt), wastedDoubleTime: g.dreq ? secs(g.dreq.at) : 0 });
const gameEvent = (g, state, extra) => g.players.forEach(u => send(u, { type: 'game', state, ...extra }));

function gameInfo(g, i, state) {
  const me = g.players[i];
  return { type: 'game', state, gameid: g.id, me: i, roundUser: g.roundUser, cm: g.cm,
    doublingRequestTime: DOUBLING_TIME, level: { id: g.levelId, time: g.level.time, coins: g.level.coins },
    myProfile: { coins: me.coins, experience: me.experience }, opponentProfile: profile(g.players[1 - i]) };
}
// A player on turn who comes back starts the turn again from its first position with the whole
// roll; the opponent is sent that position as any checker played.
function resumeTurn(g, i) {
  if (i !== g.roundUser || !g.turnCm || g.cm === g.turnCm) return;
  g.cm = g.turnCm;
  send(g.players[1 - i], { type: 'game', state: 'opponentPlayedChecker', cm: g.cm });
}
const recovered = (g, i) => ({ ...gameInfo(g, i, 'recovered'), dices: g.dices, roundvars: roundvars(g),
  doubleAmounts: g.dreq ? g.dreq.amounts : amounts(g), levelCoinsAmount: g.stake });

function startGame(a, b, levelId) {
  const level = levelOf(levelId), players = crypto.randomInt(2) ? [a, b] : [b, a];
  let d0, d1;
  do { d0 = die(); d1 = die(); } while (d0 === d1); // opening roll: the higher die starts with both
  const g = { id: crypto.randomUUID(), levelId, level, players, cm: startBoard(), roundUser: d0 > d1 ? 0 : 1,
    dices: [d0, d1], dicePlayed: false, stake: level.coins, cube: -1, dreq: null, turns: 0, turnAt: Date.now(), doubled: false };
  players.forEach(u => { u.game = g; unqueue(u); dropRequests(u); });
  players.forEach((u, i) => send(u, gameInfo(g, i, 'created')));
  log('game', g.id, 'created', levelId, players.map(u => u.facebook_id).join(' vs '));
  g.timer = setTimeout(() => turn(g, g.roundUser, g.dices), START_DELAY);
}
function turn(g, who, dices) {
  Object.assign(g, { roundUser: who, dices: dices || roll(), dicePlayed: false, dreq: null, turnAt: Date.now(), turnCm: g.cm });
  g.turns++;
  gameEvent(g, 'playing', { roundUser: who, roundvars: roundvars(g), doubleAmounts: amounts(g), dices: g.dices, cm: g.cm });
  log('game', g.id, 'turn', g.turns, 'user', who, 'dice', g.dices.join(','));
}
function endGame(g, w, { gammon = false, left = false } = {}) {
  clearTimeout(g.timer);
  const W = g.players[w], L = g.players[1 - w], amount = Math.min(g.stake * (gammon ? 2 : 1), L.coins);
  const winnerxp = gammon ? 3 : 2, loserxp = left ? 0 : 1;
  W.coins += amount; L.coins -= amount; W.xp += winnerxp; L.xp += loserxp;
  for (const u of g.players) { u.game = null; if (u.experience === 0 && u.xp > 0) u.experience = 1; }
  gameEvent(g, 'gameEnded', { aUserLeftTheGame: left, winnerUser: w, winnerUserCoins: W.coins, loserUserCoins: L.coins,
    levelCoins: amount, hasWinnerGammon: gammon, levelid: g.levelId, hasGameDoubled: g.doubled, winnerxp, loserxp,
    canRematch: !left && Math.min(W.coins, L.coins) >= g.level.coins });
  log('game', g.id, 'ended, winner', W.facebook_id, 'coins', amount, gammon ? 'gammon' : left ? 'left' : '');
}

// Game messages; i is the sender's checker type. Moves are not judged, only the board's shape.
const gameMsgs = {
  dicePlayed(g, i) {
    if (i !== g.roundUser || g.dicePlayed || g.dreq) return;
    g.dicePlayed = true;
    send(g.players[1 - i], { type: 'game', state: 'opponentPlayedDice' });
  },
  checkerPlayed(g, i, d) {
    if (i !== g.roundUser || !validCm(d.cm)) return;
    g.cm = d.cm;
    send(g.players[1 - i], { type: 'game', state: 'opponentPlayedChecker', cm: g.cm });
  },
  movesDone(g, i, d) {
    if (i !== g.roundUser) return;
    if (validCm(d.cm)) g.cm = d.cm;
    log('game', g.id, 'moves done by', i, Array.isArray(d.moves) ? `(${d.moves.length} packs)` : '');
    if (g.cm[26 + i].length === 15) endGame(g, i, { gammon: g.cm[27 - i].length === 0 });
    else turn(g, 1 - i);
  },
  doubleRequest(g, i, d) {
    const a = amounts(g);
    if (i !== g.roundUser || g.dreq || !a.all) return;
    g.dreq = { dtype: d.dtype === 'all' ? 'all' : 'double', at: Date.now(), amounts: a };
    send(g.players[1 - i], { type: 'game', state: 'doubling', amounts: a, dtype: g.dreq.dtype });
    log('game', g.id, 'double request', g.dreq.dtype, a.double, a.all);
  },
  doubleResponse(g, i, d) {
    if (i === g.roundUser || !g.dreq) return;
    g.stake = g.dreq.amounts[g.dreq.dtype === 'all' && d.dtype === 'all' ? 'all' : 'double'];
    Object.assign(g, { cube: i, doubled: true, dreq: null });
    gameEvent(g, 'doublingResponse', { levelCoins: g.stake });
    log('game', g.id, 'stake raised to', g.stake);
  },
  doubleRequestDeclined(g, i) {
    if (i === g.roundUser || !g.dreq) return;
    log('game', g.id, 'double declined');
    endGame(g, g.roundUser);
  },
  userExit(g, i) {
    send(g.players[1 - i], { type: 'game', state: 'userLeftTheGame' });
    log('game', g.id, 'user', i, 'left');
    endGame(g, 1 - i, { left: true });
  },
};

function findProduct(v) {
  if (typeof v === 'string') {
    if (PRODUCTS.includes(v)) return v;
    try { return findProduct(JSON.parse(v)); } catch { return null; }
  }
  if (v && typeof v === 'object') for (const x of Object.values(v)) { const p = findProduct(x); if (p) return p; }
  return null;
}
const knownIds = d => [...new Set(Array.isArray(d.friends) ? d.friends.map(String) : [])]
  .map(id => users.get(id)).filter(Boolean);

// ---- client events ----
const handlers = {
  suspend: offline,
  quit: offline,
  match(u, d) {
    const level = levelOf(d.level);
    if (!level || u.game || u.coins < level.coins) return log('match refused', u.facebook_id, d.level);
    unqueue(u);
    const q = queues[d.level] ||= [];
    if (q.length) return startGame(q.shift(), u, d.level);
    q.push(u);
    log('match waiting', u.facebook_id, d.level);
  },
  // Leaving the matching screen: the client sends this after a random or a direct request (going
  // back to Friends it has already cleared its direct-match flag, so abortDirectMatching may not come).
  abortMatching(u) { unqueue(u); dropRequests(u, true); },
  directmatch(u, d) {
    const f = users.get(String(d.opponentfbid)), level = levelOf(d.level);
    if (!level || u.game) return;
    if (!f || f === u || !f.socket || f.game) return send(u, { type: 'dmRequestDeclinedOpponentGaming' });
    const r = { id: String(++seq), from: u, to: f, level: d.level };
    requests.set(r.id, r);
    send(f, { type: 'dmRequest', dmrequestid: r.id, level: r.level, opponent: profile(u) });
    log('direct match', u.facebook_id, '->', f.facebook_id, r.level);
  },
  dmRequestAccepted(u, d) {
    const r = requests.get(String(d.dmrequestid));
    // A request already withdrawn: the notice sent then found no matching screen, so it is repeated.
    if (!r || r.to !== u) return send(u, { type: 'dmRequestOwnerGaveUp' });
    requests.delete(r.id);
    if (!r.from.socket || r.from.game || u.game) return send(u, { type: 'dmRequestOwnerGaveUp' });
    startGame(r.from, u, r.level);
  },
  dmRequestDeclined(u, d) {
    const r = requests.get(String(d.dmrequestid));
    if (!r || r.to !== u) return;
    requests.delete(r.id);
    send(r.from, { type: 'dmRequestDeclined' });
    log('direct match declined', u.facebook_id);
  },
  abortDirectMatching: u => dropRequests(u, true),
  getOnlineFriends(u, d) {
    send(u, { type: 'appFriendsDataArrived', appFriendsData: knownIds(d).filter(f => f !== u && f.socket).map(profile) });
  },
  getBestPlayers(u, d) {
    const list = [u, ...knownIds(d).filter(f => f !== u)].sort((a, b) => b.coins - a.coins);
    send(u, { type: 'bestPlayersDataArrived', bestPlayersData: list.map(profile) });
  },
  videoBonus(u) {
    const day = new Date().toISOString().slice(0, 10);
    if (u.videoDay !== day) Object.assign(u, { videoDay: day, videos: 0 });
    if (u.videos >= VIDEO_LIMIT) return send(u, { type: 'videoRewardAmountOver' });
    u.videos++;
    u.coins += settings.bonusVideoReward;
    send(u, { type: 'videoRewardAmountRevealed' });
    log('video bonus', u.facebook_id, u.coins);
  },
  dailyBonusReleased(u) {
    if (u.tbonustime && now() - u.tbonustime < BONUS_WAIT) return log('daily bonus not due', u.facebook_id);
    u.coins += dailyBonus(u).bonus;
    Object.assign(u, { tbonustime: now(), d1: die(), d2: die() });
    log('daily bonus', u.facebook_id, u.coins);
  },
  // Level n (n > 0) is due at 5n xp and pays (n + 1) * 1000, as ExperienceBonusManager shows it.
  experienceEarnedReleased(u) {
    if (!u.experience || u.xp < u.experience * 5) return log('experience bonus not due', u.facebook_id);
    u.experience++;
    u.coins += u.experience * 1000;
    log('experience', u.facebook_id, u.experience, u.coins);
  },
  validate(u, d) {
    const i = PRODUCTS.indexOf(findProduct(d.receipt));
    if (i < 0) { log('receipt refused', u.facebook_id); return send(u, { type: 'postureFailArrived' }); }
    const amount = settings.prices[i].total;
    u.coins += amount;
    send(u, { type: 'coinsBought', amount });
    log('coins bought', u.facebook_id, PRODUCTS[i], amount);
  },
  invitedFriends: (u, d) => log('invited', u.facebook_id, '->', String(d.to)),
  game(u, d) {
    const g = u.game;
    if (g && Object.hasOwn(gameMsgs, d.msg)) gameMsgs[d.msg](g, g.players.indexOf(u), d);
  },
};

// ---- Graph stand-in ----
const CRC = Array.from({ length: 256 }, (_, n) => {
  for (let k = 0; k < 8; k++) n = n & 1 ? 0xedb88320 ^ (n >>> 1) : n >>> 1;
  return n >>> 0;
});
const crc32 = buf => { let c = ~0; for (const x of buf) c = CRC[(c ^ x) & 255] ^ (c >>> 8); return ~c >>> 0; };
function pngChunk(type, data) {
  const body = Buffer.concat([Buffer.from(type), data]), out = Buffer.alloc(body.length + 8);
  out.writeUInt32BE(data.length, 0); body.copy(out, 4); out.writeUInt32BE(crc32(body), body.length + 4);
  return out;
}
function blankPng(w, h) {
  const ihdr = Buffer.alloc(13), row = Buffer.alloc(1 + w * 4, 0xdd);
  ihdr.writeUInt32BE(w, 0); ihdr.writeUInt32BE(h, 4); ihdr[8] = 8; ihdr[9] = 6; // 8-bit RGBA
  row[0] = 0;
  return Buffer.concat([Buffer.from('89504e470d0a1a0a', 'hex'), pngChunk('IHDR', ihdr),
    pngChunk('IDAT', zlib.deflateSync(Buffer.concat(Array(h).fill(row)))), pngChunk('IEND', Buffer.alloc(0))]);
}
const size = v => Math.min(Math.max(parseInt(v, 10) || 50, 1), 1024);
function readBody(req, done) {
  const parts = [];
  let n = 0;
  req.on('data', c => { n += c.length; if (n <= 20e6) parts.push(c); });
  req.on('end', () => done(Buffer.concat(parts)));
}
const hasImagePart = (req, body) => {
  const b = /boundary="?([^";]+)"?/.exec(req.headers['content-type'] || '');
  return !!b && body.toString('latin1').split('--' + b[1]).some(p => {
    const h = p.indexOf('\r\n\r\n');
    return h > 0 && /name="image"/.test(p.slice(0, h)) && p.length > h + 6;
  });
};

function graph(req, res) {
  const url = new URL(req.url, 'http://127.0.0.1'), p = url.pathname.replace(/\/$/, ''), q = url.searchParams;
  const get = req.method === 'GET', post = req.method === 'POST';
  const json = (code, o) => { res.writeHead(code, { 'Content-Type': 'application/json' }); res.end(JSON.stringify(o)); };
  const png = (w, h) => { res.writeHead(200, { 'Content-Type': 'image/png' }); res.end(blankPng(w, h)); };
  const oauthError = (message, code) => json(400, { error: { message, type: 'OAuthException', code } });
  if (get && /^\/avatars\/\d+\.png$/.test(p)) return png(128, 128);
  if (get && /^\/v2\.7\/\d+\/picture$/.test(p)) return png(size(q.get('width')), size(q.get('height')));
  // The desktop code sign-in is not reached by the client here: answer "no token yet".
  if (post && p === '/auth/qcode') return readBody(req, () => res.end(''));
  const token = q.get('access_token'), me = token && fbidOf(token);
  const mine = ['/v2.7/me/permissions', '/v2.7/me/friends', '/v2.7/me/photos'].includes(p);
  if (mine && !token) return oauthError('An active access token must be used to query information about the current user.', 2500);
  if (get && p === '/v2.7/me/permissions')
    return json(200, { data: PERMISSIONS.map(permission => ({ permission, status: 'granted' })) });
  if (get && p === '/v2.7/me/friends') {
    const data = [...users.values()].filter(u => u.facebook_id !== me).slice(0, size(q.get('limit') || 25))
      .map(u => ({ id: u.facebook_id, name: `${u.first_name} ${u.last_name}` }));
    return json(200, { data, paging: {} });
  }
  if (post && p === '/v2.7/me/photos') return readBody(req, body => {
    if (!hasImagePart(req, body)) return oauthError('(#324) Requires upload file', 324);
    const id = String(Date.now()) + crypto.randomInt(1000);
    log('photo uploaded by', me, body.length, 'bytes');
    json(200, { id, post_id: `${me}_${id}` });
  });
  res.writeHead(404, { 'Content-Type': 'text/plain' });
  res.end('not found');
}

// ---- socket.io ----
const server = http.createServer(graph);
const io = new Server(server, { path: '/socket.io/', serveClient: false });
io.on('connection', socket => {
  const q = socket.handshake.query, at = String(q.authtoken || ''), cut = at.lastIndexOf('_');
  const token = at.slice(0, cut), did = String(q.did || '');
  if (cut < 1 || at.slice(cut + 1) !== String(checksum(token))) return reject(socket, 'err_auth');
  const u = userFor(token);
  if (u.socket && u.did !== did) {
    log('second device for', u.facebook_id);
    const old = u.socket;
    offline(u);
    old.emit('serverEvent', { type: 'overConnected' });
    setTimeout(() => old.disconnect(true), 100);
    return reject(socket, 'err_already');
  }
  if (u.socket) { const old = u.socket; offline(u); old.disconnect(true); }
  Object.assign(u, { socket, did });
  log('user connected', u.facebook_id, 'device', did, q.isdebug === 'y' ? 'debug' : '');
  socket.emit('serverEvent', { type: 'connected', version: settings.version, userinfo: { facebook_id: u.facebook_id,
    first_name: u.first_name, last_name: u.last_name, country: u.country } });
  socket.emit('serverEvent', posture(u));
  if (u.game) {
    const i = u.game.players.indexOf(u);
    resumeTurn(u.game, i);
    socket.emit('serverEvent', recovered(u.game, i));
  }
  // Read as a middleware, which runs as the packet arrives: socket.io's own dispatch waits a tick and
  // drops an event when the client's disconnect came in the same read.
  socket.use(([name, d]) => {
    if (name !== 'clientEvent') return;
    if (typeof d === 'string') try { d = JSON.parse(d); } catch { return; }
    if (u.socket !== socket || !d || !Object.hasOwn(handlers, d.type)) return;
    handlers[d.type](u, d);
  });
  socket.on('disconnect', () => { if (u.socket === socket) offline(u); });
});
server.listen(PORT, '127.0.0.1', () => log('listening on', PORT));
