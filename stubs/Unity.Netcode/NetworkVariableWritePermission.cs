// Stand-in for Unity.Netcode.NetworkVariableWritePermission (Netcode for GameObjects): who may write a network variable.
namespace Unity.Netcode
{
    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }
}
