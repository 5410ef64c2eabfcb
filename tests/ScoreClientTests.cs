/*
 * Tests the score client's parts without a server: the queue keeps its order as it grows, and the
 * client is left with no account and no rank when its address refuses connections. FreeAddress
 * binds port 0 to get a free port from the system, then releases it for the other test classes to
 * use. The assembly attribute runs tests one at a time, since they share static state.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScoreClientTests {
  /// <summary>A loopback port that nothing listens on (yet).</summary>
  public static string FreeAddress() {
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    var port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    return "http://localhost:" + port + "/";
  }

  [Fact]
  public void QueueKeepsOrderAcrossGrowth() {
    var queue = new NativeArrayQueue<int>(2);
    queue.Enqueue(1);
    queue.Enqueue(2);
    Assert.Equal(1, queue.Dequeue());
    for (var i = 3; i <= 7; i++) queue.Enqueue(i);
    for (var i = 2; i <= 7; i++) Assert.Equal(i, queue.Dequeue());
    Assert.False(queue.HasItems());
  }

  [Fact]
  public void UnreachableServiceGivesNoAccountAndNoRank() {
    Utils.BranoZoURL = FreeAddress();
    var client = new BranoZoHighScores();
    // Each coroutine is driven to its end by calling MoveNext until it returns false, with no
    // engine involved.
    for (var step = client.CreateAccount(); step.MoveNext();) { }
    for (var step = client.GetCurrentRank("key", "10", ""); step.MoveNext();) { }
    Assert.Null(client.AccountKey);
    Assert.False(client.IsRanked());
  }
}
