// Stand-in for the game's web API (accounts, friends, invites, vaults, leaderboards, sessions, tournaments), in memory.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var db = new Db();

void Api(string name, Func<Req, object> handler) =>
    app.MapMethods("/" + name, new[] { "GET", "POST" }, async (HttpContext c) =>
    {
        var req = new Req { form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null, query = c.Request.Query };
        object reply;
        lock (db) reply = handler(req);
        return reply is string s ? Results.Text(s) : Results.Text(JsonSerializer.Serialize(reply), "application/json");
    });

// Accounts
Api("register", r =>
{
    string name = r.S("username"), pass = r.S("password");
    if (name.Length < 4 || pass.Length < 4) return "Username and password must contain at-least 4 characters";
    if (db.ByName(name) != null) return "Username is already taken";
    db.Accounts.Add(new Account { id = ++db.NextId, username = name, display_name = name, passHash = Db.Hash(pass), last_seen = db.Now });
    return "0";
});
Api("login", r =>
{
    var a = db.ByName(r.S("username"));
    if (a == null || a.passHash != Db.Hash(r.S("password"))) return "Wrong username or password";
    a.last_seen = db.Now;
    return new { a.id, a.username, a.display_name, a.xp, a.kills, a.deaths, a.assists, a.vip };
});
Api("get_time", r => db.Now.ToString("o"));
Api("add_user_stats", r =>
{
    var a = db.ById(r.I("uid"));
    if (a == null) return "Unknown user";
    int xp = r.I("xp"), kills = r.I("kills"), deaths = r.I("deaths"), assists = r.I("assists");
    a.xp += xp; a.kills += kills; a.deaths += deaths; a.assists += assists;
    foreach (var t in db.Tournaments)
        if (t.rows.TryGetValue(a.id, out var row) && db.Now >= t.start && db.Now <= t.start + Db.TourneyLength)
        { row.xp += xp; row.kills += kills; row.deaths += deaths; row.assists += assists; }
    return "0";
});
Api("add_match_count", r =>
{
    var a = db.ByName(r.S("username"));
    if (a == null) return "Unknown user";
    return (++a.matches).ToString();
});
Api("get_vault", r =>
{
    var a = db.ByName(r.S("id"));
    if (a == null) return "Unknown user";
    return new { id = a.username, a.coins, a.vc, a.prehp };
});

// Friends and invites
Api("friend_request", r =>
{
    var me = db.ById(r.I("uid"));
    var other = db.ByName(r.S("friend_username"));
    if (other == null) return "7";
    if (me == null || me == other) return "6";
    var f = db.Friendships.Find(x => (x.from == me.id && x.to == other.id) || (x.from == other.id && x.to == me.id));
    if (f != null)
    {
        if (f.status == 1) return "5";
        if (f.from == me.id) return "4";
        f.status = 1;
        return "1";
    }
    db.Friendships.Add(new Friend { id = ++db.NextId, from = me.id, to = other.id });
    return "0";
});
Api("accept_friend_request", r =>
{
    var f = db.Friendships.Find(x => x.id == r.I("id") && x.to == r.I("uid") && x.status == 0);
    if (f == null) return "Request not found";
    if (r.S("accept") == "1" || r.S("accept").ToLower() == "true") f.status = 1;
    else db.Friendships.Remove(f);
    return "0";
});
Api("get_friends", r =>
{
    int uid = r.I("uid");
    var me = db.ById(uid);
    if (me == null) return "Unknown user";
    me.last_seen = db.Now;
    return db.Friendships.Where(f => f.from == uid || f.to == uid).Select(f =>
    {
        Account p = db.ById(f.from), q = db.ById(f.to);
        return new { f.id, provider_id = p.id, provider_username = p.display_name, provider_last_seen = p.last_seen,
            receiver_id = q.id, receiver_username = q.display_name, receiver_last_seen = q.last_seen, now = db.Now, f.status };
    }).ToList();
});
Api("invite_lobby", r =>
{
    var host = db.ById(r.I("uid"));
    var guest = db.ById(r.I("fid"));
    if (host == null || guest == null) return "7";
    if (!db.Friendships.Any(f => f.status == 1 && ((f.from == host.id && f.to == guest.id) || (f.from == guest.id && f.to == host.id)))) return "Not friends";
    db.Invites.RemoveAll(i => i.host_id == host.id && i.to == guest.id);
    db.Invites.Add(new InviteRec { id = ++db.NextId, host_id = host.id, to = guest.id, lobby = r.S("lobby"), time = db.Now });
    return "0";
});
Api("get_invites", r =>
{
    int uid = r.I("uid");
    var me = db.ById(uid);
    if (me == null) return "Unknown user";
    me.last_seen = db.Now;
    return db.Invites.Where(i => i.to == uid).Select(i => new { i.id, host = db.ById(i.host_id).display_name, i.host_id, i.lobby, i.time }).ToList();
});
Api("delete_invite", r => db.Invites.RemoveAll(i => i.id == r.I("id")) > 0 ? "0" : "Invite not found");

// Leaderboards and sessions
Api("set_user_leaderboard", r =>
{
    var a = db.ById(r.I("uid"));
    if (a == null) return "Unknown user";
    db.Leaderboard[a.id] = new Row { game_mode = r.S("game_mode"), kills = r.I("kills"), deaths = r.I("deaths"), assists = r.I("assists") };
    return "0";
});
Api("get_leaderboard_ingame", r => db.Leaderboard.Select(p => new { username = db.ById(p.Key).display_name, xp = db.ById(p.Key).xp, p.Value.kills, p.Value.deaths, p.Value.assists })
    .OrderByDescending(s => s.kills).ThenByDescending(s => s.xp).Take(10).ToList());
Api("get_leaderboard_custom", r =>
{
    var t = db.Tournaments.LastOrDefault(x => x.name == r.S("mode"));
    if (t == null) return new List<object>();
    return t.rows.Select(p => new { username = db.ById(p.Key).display_name, p.Value.xp, p.Value.kills, p.Value.deaths, p.Value.assists })
        .OrderByDescending(s => s.kills).ThenByDescending(s => s.xp).ToList();
});
Api("add_session", r =>
{
    db.Sessions.Add(new Session { id = ++db.NextId, champion = r.S("champion"), master_client = r.S("master_client"), match_code = r.S("match_code"),
        players = r.S("players").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(), time = db.Now });
    return db.NextId.ToString();
});
Api("get_last_champ", r => db.Sessions.Count > 0 ? db.Sessions[^1].champion : "");

// Tournaments: the current one is the earliest whose match has not ended yet
Api("get_tournament", r =>
{
    var t = db.Tournaments.Where(x => x.start + Db.TourneyLength > db.Now).OrderBy(x => x.start).FirstOrDefault();
    if (t == null) return "null";
    var a = db.ByName(r.S("username"));
    int ticket = a == null ? -1 : t.tickets.IndexOf(a.id);
    return new { t.id, t.name, t.game_mode, t.reward, t.fee, my_ticket = ticket < 0 ? -1 : ticket + 1, end_time = new DateTimeOffset(t.start).ToUnixTimeMilliseconds() };
});
Api("join_tournament", r =>
{
    var a = db.ByName(r.S("username"));
    var t = db.Tournaments.Find(x => x.id == r.I("tournament_id"));
    if (a == null) return "Unknown user";
    if (t == null) return "Tournament not found";
    if (t.tickets.Contains(a.id)) return "You already hold a ticket";
    if (db.Now >= t.start - Db.TourneyGrace) return "Registration is closed";
    if (a.vc < t.fee) return "Not enough VC";
    a.vc -= t.fee;
    t.tickets.Add(a.id);
    return "0";
});
Api("register_tournament_leaderboard", r =>
{
    var a = db.ByName(r.S("username"));
    var t = db.Tournaments.Find(x => x.id == r.I("tournament_id"));
    if (a == null || t == null || !t.tickets.Contains(a.id)) return "No ticket";
    if (!t.rows.ContainsKey(a.id)) t.rows[a.id] = new Row { game_mode = t.game_mode };
    return "0";
});
Api("reward_tourney_winner", r =>
{
    var a = db.ByName(r.S("username"));
    var t = db.Tournaments.Find(x => x.id == r.I("tournament_id"));
    if (a == null || t == null || !t.tickets.Contains(a.id)) return "No ticket";
    if (db.Now < t.start) return "Tournament has not started";
    if (t.winner != 0) return "Already rewarded";
    t.winner = a.id;
    a.vc += t.reward;
    return "0";
});
Api("send_join_notification", r => "0");

// Stand-in only: calls for the tests' own setup (VIP, vault, tournaments, the clock, reset), mapped only when the test
// fixture starts the server with GAME_API_TEST_CALLS=1, so no other client can make an account VIP
if (Environment.GetEnvironmentVariable("GAME_API_TEST_CALLS") == "1")
{
    Api("admin/reset", r => { db.Reset(); return "0"; });
    Api("admin/create_tournament", r =>
    {
        var t = new Tournament { id = ++db.NextId, name = r.S("name", "Tournament"), game_mode = r.S("game_mode", "Deathmatch"), reward = r.I("reward", 100),
            fee = r.I("fee"), start = db.Now.AddSeconds(r.I("starts_in", 3600)) };
        db.Tournaments.Add(t);
        return t.id.ToString();
    });
    Api("admin/set_vip", r => { var a = db.ByName(r.S("username")); if (a == null) return "Unknown user"; a.vip = r.I("vip", 1); return "0"; });
    Api("admin/set_vault", r =>
    {
        var a = db.ByName(r.S("username"));
        if (a == null) return "Unknown user";
        a.coins = r.I("coins", a.coins); a.vc = r.I("vc", a.vc); a.prehp = r.I("prehp", a.prehp);
        return "0";
    });
    Api("admin/clock", r => { db.Shift += TimeSpan.FromSeconds(r.I("shift")); return db.Now.ToString("o"); });
}

app.Run();

class Req
{
    public IFormCollection form;
    public IQueryCollection query;
    public string S(string key, string def = "")
    {
        if (form != null && form.TryGetValue(key, out var v)) return v.ToString();
        return query.TryGetValue(key, out var q) ? q.ToString() : def;
    }
    public int I(string key, int def = 0) => int.TryParse(S(key), out int v) ? v : def;
}

class Account
{
    public int id, xp, kills, deaths, assists, vip, matches, coins, vc, prehp;
    public string username, display_name, passHash;
    public DateTime last_seen;
}
class Friend { public int id, from, to, status; }
class InviteRec { public int id, host_id, to; public string lobby; public DateTime time; }
class Row { public string game_mode; public int xp, kills, deaths, assists; }
class Session { public int id; public string champion, master_client, match_code; public List<string> players; public DateTime time; }
class Tournament
{
    public int id, reward, fee, winner;
    public string name, game_mode;
    public DateTime start;
    public List<int> tickets = new();
    public Dictionary<int, Row> rows = new();
}

class Db
{
    public static readonly TimeSpan TourneyLength = TimeSpan.FromMinutes(10), TourneyGrace = TimeSpan.FromMinutes(15);
    public int NextId;
    public TimeSpan Shift;
    public List<Account> Accounts = new();
    public List<Friend> Friendships = new();
    public List<InviteRec> Invites = new();
    public Dictionary<int, Row> Leaderboard = new();
    public List<Session> Sessions = new();
    public List<Tournament> Tournaments = new();
    public DateTime Now => DateTime.UtcNow + Shift;
    public Account ById(int id) => Accounts.Find(a => a.id == id);
    public Account ByName(string name) => Accounts.Find(a => string.Equals(a.username, name, StringComparison.OrdinalIgnoreCase));
    public static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s)));
    public void Reset()
    {
        NextId = 0; Shift = TimeSpan.Zero;
        Accounts.Clear(); Friendships.Clear(); Invites.Clear(); Leaderboard.Clear(); Sessions.Clear(); Tournaments.Clear();
    }
}
