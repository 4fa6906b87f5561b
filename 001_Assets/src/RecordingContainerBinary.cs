using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// A recorded run as stored in a recording file, a match upload or a ghost download.
/// Format (little-endian): the 4 bytes "REC1", the character identifier and the ride identifier
/// (each a 7-bit encoded byte length and UTF-8 bytes, as BinaryWriter.Write(string)), an int32
/// sample count, then the samples (see RecordObjectBinary).
/// </summary>
[Serializable]
public class RecordingContainerBinary {
    private static readonly byte[] Magic = Encoding.ASCII.GetBytes("REC1");

    public string characterId;
    public string rideId;
    public List<RecordObjectBinary> recording = new List<RecordObjectBinary>();

    public byte[] ToBytes () {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8)) {
            writer.Write(Magic);
            writer.Write(characterId ?? string.Empty);
            writer.Write(rideId ?? string.Empty);
            writer.Write(recording.Count);
            for (int i = 0; i < recording.Count; i++) {
                recording[i].Write(writer);
            }
            writer.Flush();
            return stream.ToArray();
        }
    }

    public static RecordingContainerBinary ToObject (byte[] bytes) {
        if (bytes == null)
            throw new ArgumentNullException("bytes");

        using (MemoryStream stream = new MemoryStream(bytes))
        using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8)) {
            byte[] magic = reader.ReadBytes(Magic.Length);
            for (int i = 0; i < Magic.Length; i++) {
                if (magic.Length != Magic.Length || magic[i] != Magic[i])
                    throw new InvalidDataException("Not a recording");
            }

            RecordingContainerBinary container = new RecordingContainerBinary();
            container.characterId = reader.ReadString();
            container.rideId = reader.ReadString();
            int count = reader.ReadInt32();
            if (count < 0 || count > (bytes.Length - stream.Position) / 32)
                throw new InvalidDataException("Bad recording length");

            container.recording = new List<RecordObjectBinary>(count);
            for (int i = 0; i < count; i++) {
                container.recording.Add(RecordObjectBinary.Read(reader));
            }
            return container;
        }
    }
}
