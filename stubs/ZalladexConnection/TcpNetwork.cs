// Stand-in for the game's server client ZallaDexLogin (no server here; in-memory state seeded from a file): its connection ZalladexConnection.TcpNetwork; no network, setkey has nothing to do.
namespace ZalladexConnection
{
    public class TcpNetwork
    {
        public static TcpNetwork instance = new TcpNetwork();
        public void setkey() { }
    }
}
