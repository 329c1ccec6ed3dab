// Stand-in for the publisher's passport (SPP) service: the calls Renbemex.SPP makes.
using System.Text.Json.Nodes;

namespace StandInServers;

static class Passport
{
    public static void Register(GameServer server)
    {
    }
}
