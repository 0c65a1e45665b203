/*
 * Abstract base for the alternatives of a layout port. Each instance gets a process-wide sequence
 * number when it is built, and that number alone decides equality, hashing and ordering. The
 * constructor copies the given row identifiers into an immutable array and keeps the wrapper, port
 * model and optional/multiple flags for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using ALVITIA.Standard;

namespace ALVITIA.Models {
    public abstract class PostoolLayoutPortBaseAlternatives: IEquatable< PostoolLayoutPortBaseAlternatives >, IComparable< PostoolLayoutPortBaseAlternatives >, IComparable {
        /// <summary>
        /// Gets the unique Id for this object.
        /// </summary>
        public long ObjectId { get { return _id; } }
        public bool IsOptional { get { return _is_optional; } }
        public bool IsMultiple { get { return _is_multiple; } }

        // Implements IComparable< PostoolLayoutPortBaseAlternatives >.CompareTo(PostoolLayoutPortBaseAlternatives other)
        public int CompareTo(PostoolLayoutPortBaseAlternatives other) {
            // A null other counts as id 0, and ids start at 1, so any instance sorts after null.
            return _id.CompareTo(other?._id ?? 0);
        }
        // Implements IEquatable< PostoolLayoutPortBaseAlternatives >.Equals(PostoolLayoutPortBaseAlternatives other)
        public bool Equals(PostoolLayoutPortBaseAlternatives other) {
            // Identity is the sequence number only, so two instances built from the same port and
            // ids are still unequal.
            return other != null && other._id == this._id;
        }

        // Overrides Object.Equals(object obj)
        public override bool Equals(object obj) {
            return this.Equals(obj as PostoolLayoutPortBaseAlternatives);
        }
        // Overrides Object.GetHashCode()
        public override int GetHashCode() {
            return _id.GetHashCode();
        }
        int IComparable.CompareTo(object obj) {
            return this.CompareTo(obj as PostoolLayoutPortBaseAlternatives);
        }

        /// <summary>
        /// One counter is shared by every subclass, and it starts at 0, so the first id handed out
        /// is 1.
        /// </summary>
        static long _id_max = 0;
        protected readonly Wrapper _wrapper;
        protected readonly PostoolLayoutPortModel _postool_layout_port;
        protected readonly long _id;
        protected readonly ImmutableArray<RowIdentifier> _ids;
        protected readonly bool _is_optional;
        protected readonly bool _is_multiple;

        // Constructor
        public PostoolLayoutPortBaseAlternatives(Wrapper wrapper, PostoolLayoutPortModel postool_layout_port, IEnumerable<RowIdentifier> ids, bool is_optional, bool is_multiple) {
            _wrapper = wrapper;
            _postool_layout_port = postool_layout_port;
            // Interlocked.Increment gives concurrent constructors distinct ids, so the first three
            // instances get 1, 2 and 3.
            _id = Interlocked.Increment(ref _id_max);
            // The sequence is enumerated once here, so later changes to the caller's collection do
            // not reach _ids.
            _ids = ids.ToImmutableArray();
            _is_optional = is_optional;
            _is_multiple = is_multiple;
        }
    }
}
