/// <summary>
/// Player controller that builds a CommonModel and, on each control step, releases at most one
/// queued state request before running the state update.
/// </summary>
public class CommonController : PlayerController
{
    protected override AvatarModel CreateModelData()
    {
        return new CommonModel(m_Param);
    }

    public override void Request(AvatarStateBase.State req)
    {
        m_StateControl.Request(req);
    }

    protected override void AvatarControlProcess()
    {
        m_StateControl.ServeRequest();
        m_StateControl.StateUpdate();
    }

    public CommonModel GetModel()
    {
        return (CommonModel)m_Model;
    }
}
