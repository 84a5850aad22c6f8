/*
 * Stores a tile's type and life as protobuf members 1 and 2; the parameterless constructor zeroes
 * both.
 */
using System;
using UnityEngine;
using ProtoBuf;

namespace Data
{
[Serializable]
[ProtoContract]
public class TileData
{
    [ProtoMember(1)]
    public int type;
    [ProtoMember(2)]
    public int life;

    public TileData()
    {
        type = 0;
        life = 0;
    }

    public TileData(int type, int life)
    {
        this.type = type;
        this.life = life;
    }
}
}
