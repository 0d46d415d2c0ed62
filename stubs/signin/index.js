// Stand-in for the sign-in service (Auth0 in production): an OpenID Connect provider on npm's
// oidc-provider. Its own development login and consent pages accept any login name; the login
// name becomes the user's sub (the app's IdAuth), name and email.
import Provider from 'oidc-provider';

const app = 'http://localhost:5000';

const provider = new Provider('http://localhost:5002', {
  clients: [{
    client_id: 'jalvania',
    token_endpoint_auth_method: 'none',
    grant_types: ['authorization_code'],
    response_types: ['code'],
    redirect_uris: [`${app}/authentication/login-callback`],
    post_logout_redirect_uris: [`${app}/authentication/logout-callback`],
  }],
  claims: {
    openid: ['sub'],
    profile: ['name'],
    email: ['email', 'email_verified'],
  },
  async findAccount(ctx, id) {
    return {
      accountId: id,
      async claims() {
        return { sub: id, name: id, email: `${id}@example.com`, email_verified: true };
      },
    };
  },
});

provider.listen(5002, 'localhost', () => console.log('sign-in stand-in on http://localhost:5002'));
