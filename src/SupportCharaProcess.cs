/*
 * On Awake, shows the support character's thumbnail in the assigned image, or makes the image
 * fully transparent when there is no support. With no puzzle character set at all, the image is
 * left as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using ApiData;

public class SupportCharaProcess : MonoBehaviour
{
    [SerializeField] private Image m_SupportChara;
    private Color m_HideColor = new Color(0, 0, 0, 0);

    private void Awake()
    {
        SetupCharaImage();
    }
  
	private void SetupCharaImage()
    {
        if(UserDataManager.instance.Proxy.PuzzleCharacter == null)
        {
            return;
        }

        Support support = UserDataManager.instance.Proxy.PuzzleCharacter.support;
        if(support == null)
        {
            m_SupportChara.color = m_HideColor;
            return;
        }

        ResourceManager.instance.SetupCharacterThumbnailById(support.id, m_SupportChara);
    }
    
}
