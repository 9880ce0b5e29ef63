namespace CydeDex.Model
{
    /// <summary>
    /// 所有模型的基类
    /// </summary>
    public class BaseModel
    {
    }
}
