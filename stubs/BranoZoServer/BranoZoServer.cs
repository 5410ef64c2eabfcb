// Stand-in for the online score server: plain-text answers over HTTP GET on loopback, accounts
// kept in memory. Each request is printed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class BranoZoServer {
  class Account {
    public int Score;
    public string Username;
    public string Password;
  }

  readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();

  public static void Main(string[] args) {
    var prefix = args.Length > 0 ? args[0] : "http://localhost:8085/";
    new BranoZoServer(prefix);
    Console.WriteLine("score server on " + prefix);
    Thread.Sleep(Timeout.Infinite);
  }

  /// <summary>Listens on prefix until the process ends.</summary>
  public BranoZoServer(string prefix) {
    var listener = new HttpListener();
    listener.Prefixes.Add(prefix);
    listener.Start();
    new Thread(() => {
      while (true) {
        var context = listener.GetContext();
        Console.WriteLine(context.Request.RawUrl);
        string answer;
        lock (_accounts) answer = Answer(Path.GetFileName(context.Request.Url.AbsolutePath), context.Request.QueryString);
        if (answer == null) context.Response.StatusCode = 404;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer ?? "not found"));
        context.Response.Close();
      }
    }) { IsBackground = true }.Start();
  }

  /// <summary>The answer to a page, or null for HTTP 404.</summary>
  string Answer(string page, NameValueCollection query) {
    Account account;
    _accounts.TryGetValue(query["accountuid"] ?? "", out account);
    switch (page) {
      case "create.php":
        var key = Guid.NewGuid().ToString("N");
        _accounts[key] = new Account();
        return key;
      case "rank.php":
        // rank,players,highest,registered; the higher of the kept and the sent score is kept.
        if (account == null) return null;
        int score;
        int.TryParse(query["score"], out score);
        account.Score = Math.Max(account.Score, score);
        var rank = account.Score > 0 ? 1 + _accounts.Values.Count(a => a.Score > account.Score) : 0;
        return rank + "," + _accounts.Values.Count(a => a.Score > 0) + "," + account.Score + "," + (account.Username != null ? 1 : 0);
      case "restore.php":
        return _accounts.FirstOrDefault(a => a.Value.Username != null && a.Value.Username == query["username"] && a.Value.Password == query["password"]).Key ?? "0";
      case "register.php":
        var username = query["username"];
        if (account == null || string.IsNullOrEmpty(username) || _accounts.Values.Any(a => a.Username == username)) return "0";
        account.Username = username;
        account.Password = query["password"];
        return "1";
    }
    return null;
  }
}
