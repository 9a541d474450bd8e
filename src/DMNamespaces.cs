// Namespaces that files import and that hold nothing these scripts use.
namespace DM
{
}

namespace DMGoogleAND
{
}

namespace DMLibrary.Common
{
}
