// Stand-in for Unity Netcode: this machine hosts, so it owns every object and a [ClientRpc] call runs here.
using System;
using UnityEngine;

namespace Unity.Netcode;

public class NetworkBehaviour : MonoBehaviour
{
    /// <summary>
    /// Always true here, unlike Netcode, where ownership decides it.
    /// </summary>
    public bool IsOwner => true;
}

public class ClientRpcAttribute : Attribute
{
}
