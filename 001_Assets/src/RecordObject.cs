using UnityEngine;

/// <summary>
/// One sample of a recorded run: where the player was at a game time.
/// </summary>
public class RecordObject {
    public Vector3 position;
    public Quaternion rotation;
    public float timestamp;

    public RecordObject () {
        rotation = Quaternion.identity;
    }

    public RecordObject (RecordObjectBinary record) {
        position = new Vector3(record.px, record.py, record.pz);
        rotation = new Quaternion(record.rx, record.ry, record.rz, record.rw);
        timestamp = record.timestamp;
    }
}
