/// <summary>
/// A baby (a fuzzy in snuggle mode) waiting along the level to be caught in the truck's cargo. It is
/// an Immigrant in all else; ImmigrantManager tells it apart by its type (own screams and texture, a
/// catch counts towards the baby achievements).
/// </summary>
public class Baby : Immigrant {
}
