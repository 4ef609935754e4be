
/// <summary>
/// Log reply type with only inherited BaseModel fields and an empty constructor.
/// </summary>
public class LogModel : BaseModel<LogModel> { public LogModel() {} }
