/*
 * Base for language resources. Subclasses build the English and Russian resources, and the private
 * properties create each one once and cache it. The caches are static, so every subclass with the
 * same Tout shares them, and a null result is rebuilt on each access.
 */
namespace CalvaZa.Resources
{
    public abstract class LanguageResource<Tout>
    {
        private static Tout _chached_resource;

        private static Tout _chached_english_resource;

        private static Tout _chached_russian_resource;

        protected abstract Tout GetEnglishLanguageResource();

        protected abstract Tout GetRussianLanguageResource();

        private Tout EnglishLanguageResource
        {
            get
            {
                if (_chached_english_resource == null) _chached_english_resource = GetEnglishLanguageResource();
                return _chached_english_resource;
            }
        }

        private Tout RussianLanguageResource
        {
            get
            {
                if (_chached_russian_resource == null) _chached_russian_resource = GetRussianLanguageResource();
                return _chached_russian_resource;
            }
        }
    }
}
