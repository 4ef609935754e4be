/// <summary>
/// Model type with no members beyond those inherited from BaseModel.
/// </summary>
public class DummyModel : BaseModel<DummyModel> {
	public DummyModel() {
	}
}
