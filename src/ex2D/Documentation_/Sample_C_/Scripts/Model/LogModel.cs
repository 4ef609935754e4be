using GsonFx;

public class LogModel : BaseModel<LogModel> { public LogModel() {} }
