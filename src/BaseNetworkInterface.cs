using SimpleJSON;

/// <summary>
/// A web API reply handler; NetworkManager calls Excute with the reply JSON.
/// </summary>
public interface BaseNetworkInterface
{
    void Excute(JSONNode node);
}
