/*
 * Fifteen ColorChangeMultiple skills, one for each unordered pair of the six piece types RED,
 * WHITE, YELLOW, BLUE, GREEN and PURPLE. Each constructor only fills m_Color with its pair. The
 * base class then converts random pieces of either color to the owner's attribute color. Class
 * names list the two colors in the same order as the array.
 */
using UnityEngine;

public class RedCyan : ColorChangeMultiple {

	public RedCyan()
	{
		// Names that contain Cyan use PIECE_TYPE.WHITE for that color.
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.RED, PIECE_TYPE.WHITE};
	}
}

public class RedYellow : ColorChangeMultiple {
	
	public RedYellow()
	{
		// Replaces the one-element array allocated by the base constructor, which runs first.
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.RED, PIECE_TYPE.YELLOW};
	}
}

public class RedBlue : ColorChangeMultiple {
	
	public RedBlue()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.RED, PIECE_TYPE.BLUE};
	}
}

public class RedGreen : ColorChangeMultiple {
	
	public RedGreen()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.RED, PIECE_TYPE.GREEN};
	}
}

public class RedPurple : ColorChangeMultiple {
	
	public RedPurple()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.RED, PIECE_TYPE.PURPLE};
	}
}

public class CyanYellow : ColorChangeMultiple {
	
	public CyanYellow()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.WHITE, PIECE_TYPE.YELLOW};
	}
}

public class CyanBlue : ColorChangeMultiple {
	
	public CyanBlue()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.WHITE, PIECE_TYPE.BLUE};
	}
}

public class CyanGreen : ColorChangeMultiple {
	
	public CyanGreen()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.WHITE, PIECE_TYPE.GREEN};
	}
}

public class CyanPurple : ColorChangeMultiple {
	
	public CyanPurple()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.WHITE, PIECE_TYPE.PURPLE};
	}
}

public class YellowBlue : ColorChangeMultiple {
	
	public YellowBlue()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.YELLOW, PIECE_TYPE.BLUE};
	}
}

public class YellowGreen : ColorChangeMultiple {
	
	public YellowGreen()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.YELLOW, PIECE_TYPE.GREEN};
	}
}

public class YellowPurple : ColorChangeMultiple {
	
	public YellowPurple()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.YELLOW, PIECE_TYPE.PURPLE};
	}
}

public class BlueGreen : ColorChangeMultiple {
	
	public BlueGreen()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.BLUE, PIECE_TYPE.GREEN};
	}
}

public class BluePurple : ColorChangeMultiple {
	
	public BluePurple()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.BLUE, PIECE_TYPE.PURPLE};
	}
}

public class GreenPurple : ColorChangeMultiple {
	
	public GreenPurple()
	{
		m_Color = new PIECE_TYPE[2]{PIECE_TYPE.GREEN, PIECE_TYPE.PURPLE};
	}
}
