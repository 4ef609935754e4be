/// <summary>
/// Model type with no members of its own, only BaseModel's fields.
/// </summary>
public class EmptyModel : BaseModel<EmptyModel> {
    public EmptyModel() { }
}
