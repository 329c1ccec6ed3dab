// Stand-in for HTMLEngine.PoolableObject (HTML Engine for NGUI): what the game's ObjectPoolHandler hands over.
namespace HTMLEngine
{
    public class PoolableObject
    {
    }
}
