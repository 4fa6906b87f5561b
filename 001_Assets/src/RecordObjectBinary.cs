using System;
using System.IO;

/// <summary>
/// One sample of a recording as stored: game time, position and rotation, eight 32-bit floats
/// (little-endian) in the order timestamp, px, py, pz, rx, ry, rz, rw.
/// </summary>
[Serializable]
public struct RecordObjectBinary {
    public float timestamp;
    public float px, py, pz;
    public float rx, ry, rz, rw;

    public RecordObjectBinary (RecordObject record) {
        timestamp = record.timestamp;
        px = record.position.x;
        py = record.position.y;
        pz = record.position.z;
        rx = record.rotation.x;
        ry = record.rotation.y;
        rz = record.rotation.z;
        rw = record.rotation.w;
    }

    public void Write (BinaryWriter writer) {
        writer.Write(timestamp);
        writer.Write(px);
        writer.Write(py);
        writer.Write(pz);
        writer.Write(rx);
        writer.Write(ry);
        writer.Write(rz);
        writer.Write(rw);
    }

    public static RecordObjectBinary Read (BinaryReader reader) {
        RecordObjectBinary record = new RecordObjectBinary();
        record.timestamp = reader.ReadSingle();
        record.px = reader.ReadSingle();
        record.py = reader.ReadSingle();
        record.pz = reader.ReadSingle();
        record.rx = reader.ReadSingle();
        record.ry = reader.ReadSingle();
        record.rz = reader.ReadSingle();
        record.rw = reader.ReadSingle();
        return record;
    }
}
