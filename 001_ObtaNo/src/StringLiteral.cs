using ObtaNo.IO;

/// <summary>
/// String literal.
/// This class very useful when you deal with remote objects written with bigger types. name all conistant fields same as remote name.
/// </summary>
public class StringLiteral : BMExternalisable {
    /// <summary>
    /// The field name matches the remote side's field, as the class summary requires.
    /// </summary>
    public string value;

    /// <summary>
    /// Initializes a new instance of the <see cref="StringLiteral"/> class.
    /// </summary>
    public StringLiteral() {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="StringLiteral"/> class.
    /// </summary>
    /// <param name='value'>
    /// Value.
    /// </param>
    public StringLiteral(string value) : this() {
        this.value = value;
    }

    /// <summary>
    /// Writes to output stream.
    /// </summary>
    /// <param name='output'>
    /// Output.
    /// </param>
    public void WriteExternal(BMStream output) {
        // Only the string is written, so reader and writer must agree on this single field.
        output.WriteUTF(value);
    }

    /// <summary>
    /// Reads from input stream.
    /// </summary>
    /// <param name='input'>
    /// Input.
    /// </param>
    public void ReadExternal(BMStream input) {
        // Reads back exactly what WriteExternal wrote; adding a field means changing both methods
        // in the same order.
        value = input.ReadUTF();
    }

    /// <summary>
    /// Converts to the string.
    /// </summary>
    /// <returns>
    /// The string.
    /// </returns>
    public override string ToString() {
        return "StringLiteral: " + value;
    }
}
