unit System.Collections.T;

interface

type
  TArrayList = System.Collections.ArrayList;

implementation

end.
