/*
 * Serializable response holding the ruby-use result, the player's data and a used count.
 */
using System;

[Serializable]
public class UseRubyModel : BaseModel<UseRubyModel> {

    public UseRubyModel useRuby;
    public MyModel my;

    public int useRubyCount;
}
