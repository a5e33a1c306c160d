// Stand-in for the SWF runtime: namespaces the game imports but whose types it does not use.
namespace pumpkin.geom
{
	class GeomPlaceholder { }
}

namespace pumpkin.swf
{
	class SwfPlaceholder { }
}

namespace pumpkin.utils
{
	class UtilsPlaceholder { }
}

namespace pumpkin.tween
{
	class TweenPlaceholder { }
}
