// Stands in for the game's server (REST under /app, socket.io) and for an Ethereum JSON-RPC node
// (POST /eth). Not a rebuild of either: a plain in-memory stand-in whose replies are computed from
// the requests it got. Start: node stubs/server/server.js (PORT from the environment, default 3000).
const http = require('http');
const crypto = require('crypto');
const express = require('express');
const { Server } = require('socket.io');
const ethers = require('ethers');

const START_STARS = 10, START_CARDS = 5, START_BALANCE = ethers.parseEther('10');
const MATCH_STARS = 3, ROUNDS = 3, ROUND_LENGTH = 30, SUPPLY = 1000n;
const GAS_PRICE = ethers.parseUnits('1', 'gwei'), CHAIN_ID = 1337;
const TYPES = ['ROCK', 'PAPER', 'SCISSORS']; // chain card types 1, 2, 3
const BEATS = { ROCK: 'SCISSORS', SCISSORS: 'PAPER', PAPER: 'ROCK' };

// ---- state ----
const users = [];          // {username, email, password, publickey, stars, cards:{TYPE:[ids]}, usedCards:[ids]}
const sessions = {};       // token -> username
const resetCodes = {};     // email -> code
const matches = [];        // match dicts plus internal `moves` {1: move, 2: move} of the current round
const balances = {};       // lower-case address -> wei (bigint)
const nonces = {};         // lower-case address -> next nonce
const receipts = {};       // tx hash -> receipt
const auctions = [];       // {from, tokenId, reservePrice, auctionType}
let nextCardId = 1, blockNumber = 0;

const byName = (name) => users.find((u) => u.username === name);
const byEmail = (email) => users.find((u) => u.email === String(email || '').toLowerCase());
const byAddress = (addr) => users.find((u) => u.publickey.toLowerCase() === String(addr || '').toLowerCase());
const byToken = (token) => byName(sessions[token]);
const userDict = (u) => ({ username: u.username, email: u.email, stars: u.stars, cards: u.cards, usedCards: u.usedCards });
const unusedCards = (u) => TYPES.reduce((n, t) => n + u.cards[t].filter((id) => !u.usedCards.includes(id)).length, 0);
const minted = (type) => users.reduce((n, u) => n + u.cards[type].length, 0);
const cardType = (u, id) => TYPES.find((t) => u.cards[t].includes(id)) || 'NONE';

// ---- REST ----
const app = express();
app.use(express.urlencoded({ extended: false }));
app.use(express.json());
app.use((req, res, next) => {
    res.on('finish', () => console.log(`${req.method} ${req.originalUrl} -> ${res.statusCode}`));
    next();
});

app.post('/app/register/createUser', (req, res) => {
    const { username, email, publickey, password } = req.body;
    const taken = byName(username) ? 'Username already taken' : byEmail(email) ? 'Email already registered' : null;
    if (taken) return res.status(201).json({ status: 400, response: { message: taken } });
    const cards = {};
    for (const t of TYPES) cards[t] = Array.from({ length: START_CARDS }, () => nextCardId++);
    users.push({ username, email: email.toLowerCase(), password, publickey, stars: START_STARS, cards, usedCards: [] });
    balances[publickey.toLowerCase()] = (balances[publickey.toLowerCase()] || 0n) + START_BALANCE;
    res.status(201).json({ message: 'Signup Successful' });
});

app.post('/app/signin', (req, res) => {
    const u = byEmail(req.body.email);
    if (!u || u.password !== req.body.password) return res.sendStatus(401);
    const token = crypto.randomBytes(24).toString('hex');
    sessions[token] = u.username;
    res.status(201).type('text').send(token);
});

app.post('/app/replenish', (req, res) => {
    const u = byToken(req.body.jwt_token) || byAddress(req.body.publickey);
    if (!u) return res.sendStatus(404);
    u.stars = Math.max(u.stars, START_STARS);
    res.status(201).json({ stars: u.stars });
});

app.delete('/app/register/reset', (req, res) => {
    const email = String(req.get('email') || '').toLowerCase();
    const u = byEmail(email);
    if (!u || !resetCodes[email] || resetCodes[email] !== req.get('key')) return res.sendStatus(400);
    delete resetCodes[email];
    u.password = req.get('newPass');
    res.status(201).json({ message: 'Password changed' });
});

app.post('/app/register/:email', (req, res) => {
    const u = byEmail(req.params.email);
    if (!u) return res.sendStatus(404);
    const code = String(crypto.randomInt(0, 1000000)).padStart(6, '0');
    resetCodes[u.email] = code;
    console.log(`mail to ${u.email}: password reset code ${code}`);
    res.status(201).json({ message: 'Reset code sent' });
});

app.get('/app/register/:address', (req, res) => {
    const u = byAddress(req.params.address);
    if (!u) return res.sendStatus(404);
    res.json({ stars: u.stars, cards: unusedCards(u) });
});

app.get('/app/:address', (req, res) => {
    const u = byAddress(req.params.address);
    if (!u) return res.sendStatus(404);
    res.json(userDict(u));
});

// ---- chain JSON-RPC ----
const abi = new ethers.Interface([
    'function supply_of_each_token() view returns (uint256)',
    'function minted_supply_token(uint256 season, uint256 cardType) view returns (uint256)',
    'function buyCardFromAdmin(uint256 token_type) payable',
    'function enlist_token_for_auction(uint256 tokenId, uint256 reservePrice, uint256 auctionType)',
    'function transfer(address to, uint256 value) returns (bool)',
]);

// Each checks first and changes state last, so a throw (a revert) leaves the state as it was.
const contract = {
    supply_of_each_token: () => [SUPPLY],
    minted_supply_token: ([, type]) => [BigInt(minted(TYPES[Number(type) - 1]))],
    buyCardFromAdmin([type], tx) {
        const u = byAddress(tx.from), name = TYPES[Number(type) - 1];
        if (!u || !name || BigInt(minted(name)) >= SUPPLY) throw new Error('execution reverted');
        u.cards[name].push(nextCardId++);
        return [];
    },
    enlist_token_for_auction([tokenId, reservePrice, auctionType], tx) {
        auctions.push({ from: tx.from, tokenId, reservePrice, auctionType });
        return [];
    },
    transfer([to, value], tx) {
        const u = byAddress(tx.from), n = Number(value);
        if (!u || u.stars < n) throw new Error('execution reverted');
        u.stars -= n;
        const r = byAddress(to);
        if (r) r.stars += n;
        return [true];
    },
};

function runContract(data, tx) {
    const f = abi.parseTransaction({ data, value: tx ? tx.value : 0n });
    if (!f) throw new Error('unknown function selector ' + String(data).slice(0, 10));
    if (!tx && f.fragment.constant !== true) throw new Error('not a view function: ' + f.name);
    console.log(`  contract ${f.name}(${f.args.join(', ')})`);
    return abi.encodeFunctionResult(f.fragment, contract[f.name](f.args, tx));
}

function sendRawTransaction(raw) {
    const t = ethers.Transaction.from(raw), from = t.from.toLowerCase(), to = (t.to || '').toLowerCase();
    const nonce = nonces[from] || 0;
    if (t.nonce !== nonce) throw new Error(`nonce ${t.nonce} does not match ${nonce}`);
    const fee = t.gasLimit * (t.gasPrice ?? t.maxFeePerGas), balance = balances[from] || 0n;
    if (balance < t.value + fee) throw new Error('insufficient funds for gas * price + value');
    if (t.data !== '0x') runContract(t.data, { from, value: t.value });
    balances[from] = balance - t.value - fee;
    balances[to] = (balances[to] || 0n) + t.value;
    nonces[from] = nonce + 1;
    blockNumber++;
    receipts[t.hash] = {
        transactionHash: t.hash, transactionIndex: '0x0', blockHash: ethers.id('block' + blockNumber),
        blockNumber: ethers.toQuantity(blockNumber), from, to, cumulativeGasUsed: ethers.toQuantity(t.gasLimit),
        gasUsed: ethers.toQuantity(t.gasLimit), effectiveGasPrice: ethers.toQuantity(t.gasPrice ?? t.maxFeePerGas),
        contractAddress: null, logs: [], logsBloom: '0x' + '0'.repeat(512), status: '0x1', type: ethers.toQuantity(t.type),
    };
    return t.hash;
}

const rpc = {
    eth_chainId: () => ethers.toQuantity(CHAIN_ID),
    net_version: () => String(CHAIN_ID),
    eth_blockNumber: () => ethers.toQuantity(blockNumber),
    eth_gasPrice: () => ethers.toQuantity(GAS_PRICE),
    eth_getBalance: ([addr]) => ethers.toQuantity(balances[addr.toLowerCase()] || 0n),
    eth_getTransactionCount: ([addr]) => ethers.toQuantity(nonces[addr.toLowerCase()] || 0),
    eth_estimateGas: ([call]) => ethers.toQuantity(call.data && call.data !== '0x' ? 100000 : 21000),
    eth_call: ([call]) => runContract(call.data || call.input, null),
    eth_sendRawTransaction: ([raw]) => sendRawTransaction(raw),
    eth_getTransactionReceipt: ([hash]) => receipts[hash] || null,
};

function handleRpc(req) {
    console.log(`eth ${req.method}`);
    try {
        if (!rpc[req.method]) throw Object.assign(new Error('method not found: ' + req.method), { code: -32601 });
        return { jsonrpc: '2.0', id: req.id, result: rpc[req.method](req.params || []) };
    } catch (e) {
        console.log(`  error: ${e.message}`);
        return { jsonrpc: '2.0', id: req.id, error: { code: e.code || -32000, message: e.message } };
    }
}

app.post('/eth', (req, res) => res.json(Array.isArray(req.body) ? req.body.map(handleRpc) : handleRpc(req.body)));

// ---- matches ----
const FIELDS = ['gameid', 'match_type', 'rules', 'rounds', 'round_length', 'start_date', 'player1', 'player2',
    'player1_joined', 'player2_joined', 'player1_layout', 'player2_layout', 'status', 'current_round', 'round_start',
    'player1_stars', 'player2_stars', 'history', 'winner'];
const matchDict = (m) => Object.fromEntries(FIELDS.map((k) => [k, m[k]]));
const now = () => new Date().toISOString();
const playerNumber = (m, name) => (m.player1 === name ? 1 : m.player2 === name ? 2 : 0);

function newMatch(player1) {
    const m = {
        gameid: crypto.randomUUID(), match_type: 'short', rules: 'standard', rounds: ROUNDS, round_length: ROUND_LENGTH,
        start_date: null, player1, player2: '', player1_joined: false, player2_joined: false, player1_layout: '',
        player2_layout: '', status: 'waiting', current_round: 0, round_start: now(), player1_stars: MATCH_STARS,
        player2_stars: MATCH_STARS, history: [], winner: '', moves: {},
    };
    matches.push(m);
    return m;
}

// Ends a match with winner 0 (draw), 1 or 2. A player joins after their stake (a star transfer) went
// through, so each joined player is credited their match stars: a cancelled waiting match gives the stake back.
function finishMatch(m, winner) {
    m.status = 'over';
    m.winner = String(winner);
    for (const n of [1, 2]) {
        const u = byName(m['player' + n]);
        if (u && m[`player${n}_joined`]) u.stars += m[`player${n}_stars`];
    }
    console.log(`  match ${m.gameid} over, winner ${winner}, stars ${m.player1_stars}:${m.player2_stars}`);
}

function resolveRound(m) {
    const a = m.moves[1], b = m.moves[2];
    const winner = a.card === b.card ? 0
        : BEATS[a.card] === b.card || b.card === 'NONE' ? 1
        : BEATS[b.card] === a.card || a.card === 'NONE' ? 2 : 0;
    if (winner && m[`player${3 - winner}_stars`] > 0) {
        m[`player${3 - winner}_stars`]--;
        m[`player${winner}_stars`]++;
    }
    m.history.push({
        round: m.current_round, player1_card: a.card, player1_card_id: a.id, player1_position: a.position,
        player2_card: b.card, player2_card_id: b.id, player2_position: b.position, winner,
    });
    m.moves = {};
    const round = m.current_round;
    if (round >= m.rounds || !m.player1_stars || !m.player2_stars
        || !m.player1_layout.includes('1') || !m.player2_layout.includes('1')) {
        finishMatch(m, m.player1_stars > m.player2_stars ? 1 : m.player1_stars < m.player2_stars ? 2 : 0);
    } else {
        m.current_round++;
        m.round_start = now();
    }
    return { gameid: m.gameid, round, winner };
}

// ---- socket.io ----
const server = http.createServer(app);
const io = new Server(server, { allowEIO3: true });

// Emits to every socket of the named users.
function toUsers(names, event, data) {
    for (const s of io.sockets.sockets.values()) if (names.includes(s.data.user)) s.emit(event, data);
}

io.on('connection', (socket) => {
    console.log(`socket ${socket.id} connected`);
    socket.onAny((event, arg) => console.log(`socket ${socket.id} ${event} (${socket.data.user || '-'})`));
    socket.on('disconnect', () => console.log(`socket ${socket.id} disconnected`));
    const user = (arg) => byName(socket.data.user) || byToken(arg && arg.jwt_token);
    const match = (arg) => matches.find((m) => m.gameid === (arg && arg.gameid));

    socket.on('handler', (token) => {
        const u = byToken(token);
        if (!u) return console.log('  unknown session token');
        socket.data.user = u.username;
        socket.emit('Connection', userDict(u));
    });

    socket.on('server_time', () => socket.emit('server_time_response', { date: now() }));

    socket.on('logoff', (arg) => {
        delete sessions[arg && arg.jwt_token];
        socket.emit('Disconnect_response', { username: socket.data.user });
        socket.data.user = undefined;
    });

    socket.on('fetch_match_details', (arg) => {
        const u = user(arg);
        if (!u) return;
        socket.emit('match_details', matches.filter((m) => playerNumber(m, u.username)).map(matchDict));
    });

    socket.on('Public', (arg) => {
        const u = user(arg);
        if (!u) return;
        let m = matches.find((x) => x.status === 'waiting' && x.player2 === '' && x.player1 !== u.username);
        if (m) m.player2 = u.username;
        else m = matches.find((x) => x.status === 'waiting' && x.player1 === u.username && x.player2 === '') || newMatch(u.username);
        socket.emit('new_match_response', matchDict(m));
    });

    socket.on('start_match', (arg) => {
        const u = user(arg), m = match(arg), n = u && m ? playerNumber(m, u.username) : 0;
        if (!n) return;
        if (m.status === 'waiting' || !m[`player${n}_joined`]) {
            m[`player${n}_joined`] = true;
            m[`player${n}_layout`] = String(arg.card_pos_array);
        }
        if (m.status === 'waiting' && m.player1_joined && m.player2_joined) {
            m.status = 'active';
            m.current_round = 1;
            m.start_date = m.round_start = now();
        }
        toUsers([m.player1, m.player2], 'start_match_response', { gameid: m.gameid, username: u.username });
    });

    socket.on('roundetails', (arg) => {
        const m = match(arg);
        if (!m) return;
        const [a, b] = [m.moves[1], m.moves[2]];
        socket.emit('roundetails_response',
            { player1: !!a, P1_position: a ? a.position : -1, player2: !!b, P2_position: b ? b.position : -1 });
    });

    socket.on('move', (arg) => {
        const u = user(arg), m = match(arg), n = u && m ? playerNumber(m, u.username) : 0;
        if (!n || m.status !== 'active') return;
        if (m.moves[n]) return socket.emit('move_response', 'You already made your move');
        const id = Number(arg.card_number), position = Number(arg.card_position), key = `player${n}_layout`;
        m.moves[n] = { card: cardType(u, id), id, position };
        if (m.moves[n].card !== 'NONE' && !u.usedCards.includes(id)) u.usedCards.push(id);
        if (position >= 0 && position < m[key].length) {
            m[key] = m[key].slice(0, position) + '0' + m[key].slice(position + 1);
        }
        toUsers([m.player1, m.player2], 'move_response', { username: u.username, card_position: position, gameid: m.gameid });
        if (m.moves[1] && m.moves[2]) toUsers([m.player1, m.player2], 'round_results', resolveRound(m));
    });

    // Leaving a waiting match cancels it (a draw, the stake given back); an active match stays open to come back to.
    socket.on('leave_match', (arg) => {
        const u = user(arg), m = match(arg);
        if (u && m && playerNumber(m, u.username) && m.status === 'waiting') finishMatch(m, 0);
        socket.emit('leave_match_response', { gameid: arg && arg.gameid });
    });

    socket.on('End_Game', (arg) => {
        const u = user(arg), m = match(arg), n = u && m ? playerNumber(m, u.username) : 0;
        if (!n) return;
        if (m.status !== 'over') {
            // A forfeit: the quitter's match stars go to the winner.
            if (m.player2) {
                m[`player${3 - n}_stars`] += m[`player${n}_stars`];
                m[`player${n}_stars`] = 0;
            }
            finishMatch(m, m.player2 ? 3 - n : 0);
        }
        toUsers([m.player1, m.player2], 'End_Game_response', { gameid: m.gameid, username: u.username });
    });

    socket.on('activerooms', () => {});
});

const PORT = Number(process.env.PORT) || 3000;
server.listen(PORT, '127.0.0.1', () => console.log(`server stand-in on http://127.0.0.1:${PORT} (chain JSON-RPC at /eth)`));
