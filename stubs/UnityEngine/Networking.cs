// Stand-in for Unity's UNET (UnityEngine.Networking): one machine is server, client and authority at once; writer and reader really serialise to a byte buffer. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public partial struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        private readonly uint value;

        public NetworkInstanceId(uint value)
        {
            this.value = value;
        }

        public uint Value
        {
            get { return value; }
        }

        public bool Equals(NetworkInstanceId other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId && Equals((NetworkInstanceId)obj);
        }

        public override int GetHashCode()
        {
            return (int)value;
        }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.value == b.value;
        }

        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.value != b.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    // Ids are handed out from 1 up; 0 means "none".
    public partial class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;
        private uint assignedId;
        private static uint lastId;
        private static readonly Dictionary<uint, NetworkIdentity> byId = new Dictionary<uint, NetworkIdentity>();

        public NetworkInstanceId netId
        {
            get
            {
                EnsureId();
                return new NetworkInstanceId(assignedId);
            }
        }

        // A clone made by Instantiate copies the id field, so every new copy takes its own id.
        private void Awake()
        {
            // Every copy gets an id here as soon as it wakes, whether or not it is ever spawned;
            // in Unity, netId stays empty until the object is spawned on the server.
            AssignNewId();
        }

        private void OnDestroy()
        {
            NetworkIdentity owner;
            if (byId.TryGetValue(assignedId, out owner) && ReferenceEquals(owner, this))
            {
                byId.Remove(assignedId);
            }
        }

        // Keeps the id this object holds, unless it has none or the id was copied from another object.
        internal void EnsureId()
        {
            NetworkIdentity owner;
            if (assignedId == 0 || !byId.TryGetValue(assignedId, out owner) || !ReferenceEquals(owner, this))
            {
                AssignNewId();
            }
        }

        private void AssignNewId()
        {
            assignedId = ++lastId;
            byId[assignedId] = this;
        }

        internal static GameObject Find(NetworkInstanceId id)
        {
            NetworkIdentity identity;
            if (id.Value != 0 && byId.TryGetValue(id.Value, out identity) && identity)
            {
                return identity.gameObject;
            }
            return null;
        }
    }

    public partial class NetworkBehaviour : MonoBehaviour
    {
        private uint dirtyBits;
        private static readonly List<NetworkBehaviour> dirty = new List<NetworkBehaviour>();

        public bool isServer
        {
            // This is true whenever the server is active, for every object, spawned or not; in
            // Unity, isServer is true only for objects that are spawned on an active server.
            get { return NetworkServer.active; }
        }

        public bool isClient
        {
            // This is fixed at true in this stub; in Unity, isClient depends on whether the object
            // is known to an active client.
            get { return true; }
        }

        public bool hasAuthority
        {
            // This is fixed at true, so every object acts as if it holds authority; in Unity,
            // hasAuthority is false on objects this peer does not own.
            get { return true; }
        }

        public bool isLocalPlayer
        {
            // This is fixed at true for every object; in Unity, isLocalPlayer is true only on the
            // player object of the local connection.
            get { return true; }
        }

        public NetworkInstanceId netId
        {
            get
            {
                NetworkIdentity identity = GetComponent<NetworkIdentity>();
                return identity != null ? identity.netId : default(NetworkInstanceId);
            }
        }

        // Marks state for the next NetworkServer.Update, which sends it through OnSerialize/OnDeserialize.
        public void SetDirtyBit(uint dirtyBit)
        {
            dirtyBits |= dirtyBit;
            if (!dirty.Contains(this))
            {
                dirty.Add(this);
            }
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }

        internal static void SendDirty()
        {
            NetworkBehaviour[] pending = dirty.ToArray();
            dirty.Clear();
            foreach (NetworkBehaviour behaviour in pending)
            {
                if (!behaviour || behaviour.dirtyBits == 0)
                {
                    continue;
                }
                NetworkWriter writer = new NetworkWriter();
                bool wrote = behaviour.OnSerialize(writer, false);
                behaviour.dirtyBits = 0;
                if (wrote)
                {
                    behaviour.OnDeserialize(new NetworkReader(writer.ToArray()), false);
                }
            }
        }
    }

    public static partial class NetworkServer
    {
        // This machine is the host: server and client at once.
        public static bool active { get; set; } = true;

        public static void Spawn(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
            {
                // An object without a NetworkIdentity is still added to the scene list here with
                // no error; Unity refuses to spawn such an object.
                identity.EnsureId();
            }
            spawnedInScene.Add(obj);
        }

        public static void Destroy(GameObject obj)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return NetworkIdentity.Find(netId);
        }

        // The host calls this once a frame: every behaviour marked with SetDirtyBit is written with
        // OnSerialize and the bytes are read back into the same object with OnDeserialize (its own client).
        public static void Update()
        {
            NetworkBehaviour.SendDirty();
        }
    }

    public static partial class ClientScene
    {
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            // The same id table serves as the server's, so the client finds the very same object;
            // in Unity, the client holds its own separate copies.
            return NetworkIdentity.Find(netId);
        }
    }

    // Little-endian byte buffer.
    public partial class NetworkWriter
    {
        private byte[] buffer = new byte[64];
        private int position;

        public NetworkWriter()
        {
        }

        public byte[] ToArray()
        {
            byte[] result = new byte[position];
            Array.Copy(buffer, result, position);
            return result;
        }

        private void Put(byte b)
        {
            if (position == buffer.Length)
            {
                Array.Resize(ref buffer, buffer.Length * 2);
            }
            buffer[position++] = b;
        }

        private void PutBits(ulong bits, int byteCount)
        {
            for (int i = 0; i < byteCount; i++)
            {
                Put((byte)(bits >> (8 * i)));
            }
        }

        public void Write(byte value)
        {
            Put(value);
        }

        public void Write(bool value)
        {
            Put(value ? (byte)1 : (byte)0);
        }

        public void Write(int value)
        {
            PutBits((uint)value, 4);
        }

        public void Write(uint value)
        {
            PutBits(value, 4);
        }

        public void Write(float value)
        {
            Write(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        // A GameObject goes over the wire as the netId of its NetworkIdentity (0 for none).
        public void Write(GameObject value)
        {
            NetworkIdentity identity = value != null ? value.GetComponent<NetworkIdentity>() : null;
            Write(identity != null ? identity.netId.Value : 0u);
        }
    }

    public partial class NetworkReader
    {
        private readonly byte[] buffer;
        private int position;

        public NetworkReader(byte[] buffer)
        {
            this.buffer = buffer ?? new byte[0];
        }

        private ulong TakeBits(int byteCount)
        {
            if (position + byteCount > buffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader: read past the end of the buffer");
            }
            ulong bits = 0;
            for (int i = 0; i < byteCount; i++)
            {
                bits |= (ulong)buffer[position++] << (8 * i);
            }
            return bits;
        }

        public byte ReadByte()
        {
            return (byte)TakeBits(1);
        }

        public bool ReadBoolean()
        {
            return TakeBits(1) != 0;
        }

        public int ReadInt32()
        {
            return (int)TakeBits(4);
        }

        public uint ReadUInt32()
        {
            return (uint)TakeBits(4);
        }

        public float ReadSingle()
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32()), 0);
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }

        public Quaternion ReadQuaternion()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        public GameObject ReadGameObject()
        {
            return NetworkIdentity.Find(new NetworkInstanceId(ReadUInt32()));
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    // The plug-in only imports this namespace.
    public partial class IntegerMessage
    {
        public int value;
    }
}
